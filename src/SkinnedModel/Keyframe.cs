using System;
using Microsoft.Xna.Framework;

namespace SkinnedModel
{
    /// <summary>
    /// The transform of one bone, relative to its parent, from a point in a clip on.
    /// </summary>
    public class Keyframe
    {
        int bone;
        TimeSpan time;
        Matrix transform;

        public Keyframe(int bone, TimeSpan time, Matrix transform)
        {
            this.bone = bone;
            this.time = time;
            this.transform = transform;
        }

        public int Bone
        {
            get { return bone; }
        }

        public TimeSpan Time
        {
            get { return time; }
        }

        public Matrix Transform
        {
            get { return transform; }
        }
    }
}
