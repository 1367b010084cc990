// Stand-in for the XNA skinned-model library, written from the game's callers
// (src/Character.cs, src/GameScreen.cs); it is not the published sample.

using System;
using Microsoft.Xna.Framework;

namespace SkinnedModel
{
    /// <summary>
    /// The local transform of one bone at one moment of an animation clip.
    /// </summary>
    public class Keyframe
    {
        private readonly int _bone;
        private readonly TimeSpan _time;
        private readonly Matrix _transform;

        /// <summary>
        /// Creates a keyframe for the given bone at the given time.
        /// </summary>
        /// <param name="bone">Index of the bone in the skeleton.</param>
        /// <param name="time">Time from the start of the clip.</param>
        /// <param name="transform">Bone transform relative to its parent bone.</param>
        public Keyframe(int bone, TimeSpan time, Matrix transform)
        {
            _bone = bone;
            _time = time;
            _transform = transform;
        }

        /// <summary>
        /// Index of the bone this keyframe animates.
        /// </summary>
        public int Bone
        {
            get { return _bone; }
        }

        /// <summary>
        /// Time of this keyframe from the start of the clip.
        /// </summary>
        public TimeSpan Time
        {
            get { return _time; }
        }

        /// <summary>
        /// Bone transform relative to its parent bone.
        /// </summary>
        public Matrix Transform
        {
            get { return _transform; }
        }
    }
}
