// Stand-in for the XNA skinned-model library, written from the game's callers
// (src/Character.cs, src/GameScreen.cs); it is not the published sample.

using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;

namespace SkinnedModel
{
    /// <summary>
    /// Reads a <see cref="SkinningData"/> from an .xnb, typically as a Model's Tag. The reader is
    /// named "SkinnedModel.SkinningDataReader, HeadBanger" in the .xnb's reader table.
    /// </summary>
    /// <remarks>
    /// Layout (little-endian; strings are 7-bit-length-prefixed UTF-8, matrices are 16 singles
    /// M11, M12, ... M44):
    /// int32 boneCount;
    /// boneCount matrices: bind pose (local, relative to the parent);
    /// boneCount matrices: inverse bind pose (inverse of the absolute bind transform);
    /// boneCount int32: parent index, -1 for the root, parents before children;
    /// int32 clipCount; then per clip:
    ///   string name; int64 duration in ticks; int32 keyframeCount; then per keyframe:
    ///     int32 bone; int64 time in ticks; matrix transform.
    /// </remarks>
    public class SkinningDataReader : ContentTypeReader<SkinningData>
    {
        /// <summary>
        /// Reads the skinning data.
        /// </summary>
        /// <param name="input">The content reader positioned at the data.</param>
        /// <param name="existingInstance">Ignored; a new instance is always read.</param>
        /// <returns>The skinning data that was read.</returns>
        protected override SkinningData Read(ContentReader input, SkinningData existingInstance)
        {
            int boneCount = input.ReadInt32();

            Matrix[] bindPose = new Matrix[boneCount];
            for (int i = 0; i < boneCount; i++)
            {
                bindPose[i] = input.ReadMatrix();
            }

            Matrix[] inverseBindPose = new Matrix[boneCount];
            for (int i = 0; i < boneCount; i++)
            {
                inverseBindPose[i] = input.ReadMatrix();
            }

            int[] parentIndices = new int[boneCount];
            for (int i = 0; i < boneCount; i++)
            {
                parentIndices[i] = input.ReadInt32();
            }

            int clipCount = input.ReadInt32();

            Dictionary<string, AnimationClip> clips = new Dictionary<string, AnimationClip>(clipCount);
            for (int c = 0; c < clipCount; c++)
            {
                string name = input.ReadString();
                TimeSpan duration = TimeSpan.FromTicks(input.ReadInt64());
                int keyframeCount = input.ReadInt32();

                Keyframe[] keyframes = new Keyframe[keyframeCount];
                for (int k = 0; k < keyframeCount; k++)
                {
                    int bone = input.ReadInt32();
                    TimeSpan time = TimeSpan.FromTicks(input.ReadInt64());
                    Matrix transform = input.ReadMatrix();
                    keyframes[k] = new Keyframe(bone, time, transform);
                }

                clips.Add(name, new AnimationClip(duration, keyframes));
            }

            return new SkinningData(clips, bindPose, inverseBindPose, parentIndices);
        }
    }
}
