using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace SkinnedModel
{
    /// <summary>
    /// What a skinned model carries in its Tag: its clips by name, and its skeleton.
    /// </summary>
    public class SkinningData
    {
        Dictionary<string, AnimationClip> animationClips;
        List<Matrix> bindPose;
        List<Matrix> inverseBindPose;
        List<int> skeletonHierarchy;

        public SkinningData(Dictionary<string, AnimationClip> animationClips, List<Matrix> bindPose,
                            List<Matrix> inverseBindPose, List<int> skeletonHierarchy)
        {
            this.animationClips = animationClips;
            this.bindPose = bindPose;
            this.inverseBindPose = inverseBindPose;
            this.skeletonHierarchy = skeletonHierarchy;
        }

        public Dictionary<string, AnimationClip> AnimationClips
        {
            get { return animationClips; }
        }

        /// <summary>
        /// Each bone's transform relative to its parent when no clip moves it.
        /// </summary>
        public List<Matrix> BindPose
        {
            get { return bindPose; }
        }

        /// <summary>
        /// For each bone, the inverse of its bind-pose transform in model space.
        /// </summary>
        public List<Matrix> InverseBindPose
        {
            get { return inverseBindPose; }
        }

        /// <summary>
        /// Each bone's parent index, -1 for the root; a parent comes before its children.
        /// </summary>
        public List<int> SkeletonHierarchy
        {
            get { return skeletonHierarchy; }
        }
    }
}
