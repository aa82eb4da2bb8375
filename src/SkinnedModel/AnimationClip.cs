using System;
using System.Collections.Generic;

namespace SkinnedModel
{
    /// <summary>
    /// An animation: its length, and its keyframes in time order.
    /// </summary>
    public class AnimationClip
    {
        TimeSpan duration;
        List<Keyframe> keyframes;

        public AnimationClip(TimeSpan duration, List<Keyframe> keyframes)
        {
            this.duration = duration;
            this.keyframes = keyframes;
        }

        public TimeSpan Duration
        {
            get { return duration; }
        }

        public List<Keyframe> Keyframes
        {
            get { return keyframes; }
        }
    }
}
