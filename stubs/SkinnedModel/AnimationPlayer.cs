// Stand-in for the XNA skinned-model library, written from the game's callers
// (src/Character.cs, src/GameScreen.cs); it is not the published sample.

using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace SkinnedModel
{
    /// <summary>
    /// Plays animation clips over a skeleton and produces the skin transforms a skinning effect
    /// takes in its Bones parameter.
    /// </summary>
    public class AnimationPlayer
    {
        /// <summary>
        /// Handler for <see cref="AnimationEnded"/>.
        /// </summary>
        /// <param name="sender">The player whose clip ended.</param>
        /// <param name="e">Empty event data.</param>
        public delegate void AnimationEndedEventHandler(object sender, EventArgs e);

        /// <summary>
        /// Raised once when a clip played without looping reaches its end. A handler may call
        /// <see cref="StartClip"/> to start another clip.
        /// </summary>
        public event AnimationEndedEventHandler AnimationEnded;

        private readonly SkinningData _skinningData;
        private readonly Matrix[] _boneTransforms;
        private readonly Matrix[] _worldTransforms;
        private readonly Matrix[] _skinTransforms;
        private readonly int[] _previousKeyframe;
        private readonly int[] _nextKeyframe;

        private AnimationClip _currentClip;
        private TimeSpan _currentTime;
        private Matrix _rootTransform = Matrix.Identity;
        private bool _ended;

        /// <summary>
        /// Creates a player for the skeleton and clips in the given skinning data. Until a clip is
        /// started the skeleton stays in its bind pose.
        /// </summary>
        /// <param name="skinningData">Skeleton and clips, usually a skinned model's Tag.</param>
        public AnimationPlayer(SkinningData skinningData)
        {
            _skinningData = skinningData;

            int boneCount = skinningData.BindPose.Count;
            _boneTransforms = new Matrix[boneCount];
            _worldTransforms = new Matrix[boneCount];
            _skinTransforms = new Matrix[boneCount];
            _previousKeyframe = new int[boneCount];
            _nextKeyframe = new int[boneCount];

            skinningData.BindPose.CopyTo(_boneTransforms, 0);
            UpdateWorldTransforms();
            UpdateSkinTransforms();
        }

        /// <summary>
        /// Starts the given clip from its beginning. The pose is updated at once with the root
        /// transform of the last <see cref="Update"/>.
        /// </summary>
        /// <param name="clip">The clip to play.</param>
        public void StartClip(AnimationClip clip)
        {
            _currentClip = clip;
            _currentTime = TimeSpan.Zero;
            _ended = false;

            UpdateBoneTransforms();
            UpdateWorldTransforms();
            UpdateSkinTransforms();
        }

        /// <summary>
        /// Advances the current clip and recomputes the pose.
        /// </summary>
        /// <param name="elapsed">Time to add to the clip time, or the new clip time.</param>
        /// <param name="relativeToCurrentTime">True to add <paramref name="elapsed"/> to the
        /// current clip time, false to use it as the clip time.</param>
        /// <param name="rootTransform">Transform applied to the root bone.</param>
        /// <param name="loop">True to wrap around at the end of the clip; false to stop at its end
        /// and raise <see cref="AnimationEnded"/> once.</param>
        public void Update(TimeSpan elapsed, bool relativeToCurrentTime, Matrix rootTransform, bool loop)
        {
            _rootTransform = rootTransform;

            TimeSpan time = relativeToCurrentTime ? _currentTime + elapsed : elapsed;
            TimeSpan duration = _currentClip.Duration;
            bool reachedEnd = false;

            if (loop)
            {
                // Looping never ends the clip; a clip that had ended plays again.
                _ended = false;

                if (duration <= TimeSpan.Zero)
                {
                    time = TimeSpan.Zero;
                }
                else
                {
                    long ticks = time.Ticks % duration.Ticks;
                    if (ticks < 0)
                    {
                        ticks += duration.Ticks;
                    }

                    time = TimeSpan.FromTicks(ticks);
                }
            }
            else
            {
                if (time < TimeSpan.Zero)
                {
                    time = TimeSpan.Zero;
                }

                if (time >= duration)
                {
                    time = duration;
                    reachedEnd = !_ended;
                    _ended = true;
                }
            }

            _currentTime = time;

            UpdateBoneTransforms();
            UpdateWorldTransforms();
            UpdateSkinTransforms();

            // Raised last: a handler that starts another clip replaces the whole state above, and
            // nothing after this point touches it.
            if (reachedEnd)
            {
                AnimationEndedEventHandler handler = AnimationEnded;
                if (handler != null)
                {
                    handler(this, EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// The skin transform of each bone (inverse bind pose times animated world transform), for
        /// a skinning effect's Bones parameter. The array is reused by later updates.
        /// </summary>
        /// <returns>One matrix per bone.</returns>
        public Matrix[] GetSkinTransforms()
        {
            return _skinTransforms;
        }

        /// <summary>
        /// Sets each bone's local transform from the current clip at the current time: between two
        /// keyframes of a bone the transform is interpolated, before the first or after the last it
        /// is held, and a bone without keyframes keeps its bind pose.
        /// </summary>
        private void UpdateBoneTransforms()
        {
            IList<Keyframe> keyframes = _currentClip.Keyframes;
            int boneCount = _boneTransforms.Length;

            for (int bone = 0; bone < boneCount; bone++)
            {
                _previousKeyframe[bone] = -1;
                _nextKeyframe[bone] = -1;
            }

            // Keyframes are ordered by time, so the last one at or before the current time and the
            // first one after it are found in a single pass.
            for (int i = 0; i < keyframes.Count; i++)
            {
                Keyframe keyframe = keyframes[i];
                if (keyframe.Time <= _currentTime)
                {
                    _previousKeyframe[keyframe.Bone] = i;
                }
                else if (_nextKeyframe[keyframe.Bone] < 0)
                {
                    _nextKeyframe[keyframe.Bone] = i;
                }
            }

            for (int bone = 0; bone < boneCount; bone++)
            {
                int previous = _previousKeyframe[bone];
                int next = _nextKeyframe[bone];

                if (previous >= 0 && next >= 0)
                {
                    Keyframe from = keyframes[previous];
                    Keyframe to = keyframes[next];
                    double span = (to.Time - from.Time).Ticks;
                    float amount = (float)((_currentTime - from.Time).Ticks / span);
                    _boneTransforms[bone] = Interpolate(from.Transform, to.Transform, amount);
                }
                else if (previous >= 0)
                {
                    _boneTransforms[bone] = keyframes[previous].Transform;
                }
                else if (next >= 0)
                {
                    _boneTransforms[bone] = keyframes[next].Transform;
                }
                else
                {
                    _boneTransforms[bone] = _skinningData.BindPose[bone];
                }
            }
        }

        /// <summary>
        /// Composes each bone's local transform with its parent's world transform; the root bone
        /// takes the root transform.
        /// </summary>
        private void UpdateWorldTransforms()
        {
            IList<int> parents = _skinningData.ParentIndices;

            _worldTransforms[0] = _boneTransforms[0] * _rootTransform;

            for (int bone = 1; bone < _worldTransforms.Length; bone++)
            {
                _worldTransforms[bone] = _boneTransforms[bone] * _worldTransforms[parents[bone]];
            }
        }

        /// <summary>
        /// Puts each bone's inverse bind pose in front of its world transform.
        /// </summary>
        private void UpdateSkinTransforms()
        {
            IList<Matrix> inverseBindPose = _skinningData.InverseBindPose;

            for (int bone = 0; bone < _skinTransforms.Length; bone++)
            {
                _skinTransforms[bone] = inverseBindPose[bone] * _worldTransforms[bone];
            }
        }

        /// <summary>
        /// Blends two bone transforms: scale and translation linearly, rotation by spherical
        /// interpolation. Matrices that do not decompose are blended element by element.
        /// </summary>
        private static Matrix Interpolate(Matrix from, Matrix to, float amount)
        {
            Vector3 fromScale;
            Quaternion fromRotation;
            Vector3 fromTranslation;
            Vector3 toScale;
            Quaternion toRotation;
            Vector3 toTranslation;

            if (!from.Decompose(out fromScale, out fromRotation, out fromTranslation) ||
                !to.Decompose(out toScale, out toRotation, out toTranslation))
            {
                return Matrix.Lerp(from, to, amount);
            }

            Vector3 scale = Vector3.Lerp(fromScale, toScale, amount);
            Quaternion rotation = Quaternion.Slerp(fromRotation, toRotation, amount);
            Vector3 translation = Vector3.Lerp(fromTranslation, toTranslation, amount);

            return Matrix.CreateScale(scale) * Matrix.CreateFromQuaternion(rotation) *
                Matrix.CreateTranslation(translation);
        }
    }
}
