using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;

namespace SkinnedModel
{
    /// <summary>
    /// Reads SkinningData: the bone count; each bone's bind pose, then each inverse bind pose,
    /// then each parent index; the clip count, then each clip's name, Duration and keyframe count
    /// followed by each keyframe's bone, time and transform.
    /// </summary>
    public class SkinningDataReader : ContentTypeReader<SkinningData>
    {
        protected override SkinningData Read(ContentReader input, SkinningData existingInstance)
        {
            int boneCount = input.ReadInt32();
            List<Matrix> bindPose = new List<Matrix>();
            List<Matrix> inverseBindPose = new List<Matrix>();
            List<int> skeletonHierarchy = new List<int>();
            for (int i = 0; i < boneCount; i++)
                bindPose.Add(input.ReadMatrix());
            for (int i = 0; i < boneCount; i++)
                inverseBindPose.Add(input.ReadMatrix());
            for (int i = 0; i < boneCount; i++)
                skeletonHierarchy.Add(input.ReadInt32());

            Dictionary<string, AnimationClip> animationClips = new Dictionary<string, AnimationClip>();
            int clipCount = input.ReadInt32();
            for (int i = 0; i < clipCount; i++)
            {
                string name = input.ReadString();
                TimeSpan duration = input.ReadObject<TimeSpan>();
                List<Keyframe> keyframes = new List<Keyframe>();
                int keyframeCount = input.ReadInt32();
                for (int j = 0; j < keyframeCount; j++)
                    keyframes.Add(new Keyframe(input.ReadInt32(), input.ReadObject<TimeSpan>(), input.ReadMatrix()));
                animationClips.Add(name, new AnimationClip(duration, keyframes));
            }

            return new SkinningData(animationClips, bindPose, inverseBindPose, skeletonHierarchy);
        }
    }
}
