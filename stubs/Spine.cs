// Plain stand-in for Spine's runtime (Spine, Spine.Unity), not Spine itself: a skeleton holds named animations
// with durations, given by the scene, and its animation state makes one of them current on a track.
using System.Collections.Generic;

namespace Spine
{
    public class Animation
    {
        public string Name { get; }
        public float Duration { get; }
        public Animation(string name, float duration) { Name = name; Duration = duration; }
    }

    public class SkeletonData
    {
        public List<Animation> Animations { get; } = new List<Animation>();
        public Animation FindAnimation(string animationName) => Animations.Find(a => a.Name == animationName);
    }

    public class Skeleton
    {
        public SkeletonData Data { get; } = new SkeletonData();
    }

    public class AnimationState
    {
        readonly SkeletonData data;
        readonly Dictionary<int, Animation> tracks = new Dictionary<int, Animation>();
        public AnimationState(SkeletonData data) => this.data = data;

        public void SetAnimation(int trackIndex, string animationName, bool loop) => tracks[trackIndex] = data.FindAnimation(animationName);
        public Animation GetCurrent(int trackIndex) => tracks.GetValueOrDefault(trackIndex);
    }
}

namespace Spine.Unity
{
    public class SkeletonGraphic : UnityEngine.Behaviour
    {
        public Skeleton Skeleton { get; } = new Skeleton();
        public AnimationState AnimationState { get; }
        public SkeletonGraphic() => AnimationState = new AnimationState(Skeleton.Data);
    }
}
