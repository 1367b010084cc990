// Stand-in for the XNA skinned-model library, written from the game's callers
// (src/Character.cs, src/GameScreen.cs); it is not the published sample.

using System.Collections.Generic;
using System.Collections.ObjectModel;
using Microsoft.Xna.Framework;

namespace SkinnedModel
{
    /// <summary>
    /// Animation data stored in a skinned model's Tag: the skeleton (bind pose, inverse bind pose
    /// and parent of each bone) and the animation clips by name.
    /// </summary>
    public class SkinningData
    {
        private readonly Dictionary<string, AnimationClip> _animationClips;
        private readonly ReadOnlyCollection<Matrix> _bindPose;
        private readonly ReadOnlyCollection<Matrix> _inverseBindPose;
        private readonly ReadOnlyCollection<int> _parentIndices;

        /// <summary>
        /// Creates skinning data. Bones are ordered so that every parent comes before its children;
        /// the first bone is the root and has parent index -1.
        /// </summary>
        /// <param name="animationClips">Clips by name.</param>
        /// <param name="bindPose">Local transform of each bone relative to its parent.</param>
        /// <param name="inverseBindPose">Inverse of each bone's absolute bind transform.</param>
        /// <param name="parentIndices">Parent bone index of each bone, -1 for the root.</param>
        public SkinningData(Dictionary<string, AnimationClip> animationClips, IList<Matrix> bindPose,
            IList<Matrix> inverseBindPose, IList<int> parentIndices)
        {
            _animationClips = animationClips;
            _bindPose = new List<Matrix>(bindPose).AsReadOnly();
            _inverseBindPose = new List<Matrix>(inverseBindPose).AsReadOnly();
            _parentIndices = new List<int>(parentIndices).AsReadOnly();
        }

        /// <summary>
        /// Animation clips by name.
        /// </summary>
        public Dictionary<string, AnimationClip> AnimationClips
        {
            get { return _animationClips; }
        }

        /// <summary>
        /// Local transform of each bone relative to its parent when no clip animates it.
        /// </summary>
        public IList<Matrix> BindPose
        {
            get { return _bindPose; }
        }

        /// <summary>
        /// Inverse of each bone's absolute bind transform; it takes a vertex from model space into
        /// the bone's space before the animated world transform is applied.
        /// </summary>
        public IList<Matrix> InverseBindPose
        {
            get { return _inverseBindPose; }
        }

        /// <summary>
        /// Parent bone index of each bone, -1 for the root. Parents always come before children.
        /// </summary>
        public IList<int> ParentIndices
        {
            get { return _parentIndices; }
        }
    }
}
