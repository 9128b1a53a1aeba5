/*
 * Middle stage of the pipeline: IChunkTransformer exposes a TransformBlock that turns one
 * IChunk<T> into a sequence of T1 items. ChunkTransformer fills that block with its subclass's
 * TransformChunk. InitTransformBlock must run before TransformBlock is linked or posted to,
 * because it is null until then.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Threading.Tasks.Dataflow;

namespace Utilities
{
    [SuppressMessage("StyleCop.CSharp.DocumentationRules", "SA1649:FileHeaderFileNameDocumentationMustMatchTypeName", Justification = "Reviewed. Suppression is OK here.")]
    public interface IChunkTransformer<T, T1>
    {
        TransformBlock<IChunk<T>, IEnumerable<T1>> TransformBlock { get; }
    }

    [SuppressMessage("StyleCop.CSharp.DocumentationRules", "SA1649:FileHeaderFileNameDocumentationMustMatchTypeName", Justification = "Reviewed. Suppression is OK here.")]
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1402:FileMayOnlyContainASingleClass", Justification = "Reviewed. Suppression is OK here.")]
    public abstract class ChunkTransformer<T, T1> : IChunkTransformer<T, T1>
    {
        public abstract IEnumerable<T1> TransformChunk(T[] data);

        /// <summary>
        /// The setter is private, so only InitTransformBlock assigns it; calling that method again
        /// replaces the block and leaves links on the old one behind.
        /// </summary>
        public TransformBlock<IChunk<T>, IEnumerable<T1>> TransformBlock { get; private set; }

        [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1404:CodeAnalysisSuppressionMustHaveJustification",Justification = "Reviewed. Suppression is OK here.")]
        public void InitTransformBlock()
        {
            // Each chunk's Data goes straight to TransformChunk with no null filter, so every
            // posted chunk must be non-null.
            TransformBlock = new TransformBlock<IChunk<T>, IEnumerable<T1>>(x => TransformChunk(x.Data));
        }
    }
}
