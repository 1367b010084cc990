// Stand-in for the XNA skinned-model library, written from the game's callers
// (src/Character.cs, src/GameScreen.cs); it is not the published sample.

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace SkinnedModel
{
    /// <summary>
    /// One named animation: a duration and the keyframes that animate the skeleton over it.
    /// </summary>
    public class AnimationClip
    {
        private readonly TimeSpan _duration;
        private readonly ReadOnlyCollection<Keyframe> _keyframes;

        /// <summary>
        /// Creates a clip. The keyframes are kept ordered by time; keyframes given at the same
        /// time keep their order.
        /// </summary>
        /// <param name="duration">Length of the clip.</param>
        /// <param name="keyframes">Keyframes of all bones, in any order.</param>
        public AnimationClip(TimeSpan duration, IEnumerable<Keyframe> keyframes)
        {
            _duration = duration;
            _keyframes = keyframes.OrderBy(k => k.Time).ToList().AsReadOnly();
        }

        /// <summary>
        /// Length of the clip.
        /// </summary>
        public TimeSpan Duration
        {
            get { return _duration; }
        }

        /// <summary>
        /// Keyframes of all bones, ordered by time.
        /// </summary>
        public IList<Keyframe> Keyframes
        {
            get { return _keyframes; }
        }
    }
}
