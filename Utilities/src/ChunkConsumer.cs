/*
 * Consumer end of a TPL Dataflow pipeline. IChunkConsumer exposes the block that takes IChunk<T>
 * messages, and ChunkConsumer builds it as an ActionBlock that hands each chunk's Data array to
 * the subclass's ConsumeChunk. InitActionBlock must run before TargetBlock is linked, because the
 * property is null until then.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Threading.Tasks.Dataflow;

namespace Utilities
{
    [SuppressMessage("StyleCop.CSharp.DocumentationRules", "SA1649:FileHeaderFileNameDocumentationMustMatchTypeName", Justification = "Reviewed. Suppression is OK here.")]
    public interface IChunkConsumer<T>
    {
        ITargetBlock<IChunk<T>> TargetBlock { get; }
    }

    [SuppressMessage("StyleCop.CSharp.DocumentationRules", "SA1649:FileHeaderFileNameDocumentationMustMatchTypeName", Justification = "Reviewed. Suppression is OK here.")]
    public abstract class ChunkConsumer<T> : IChunkConsumer<T>
    {
        public abstract void ConsumeChunk(T[] data);

        public ITargetBlock<IChunk<T>> TargetBlock { get; protected set; }

        [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1404:CodeAnalysisSuppressionMustHaveJustification", Justification = "Reviewed. Suppression is OK here.")]
        public virtual void InitActionBlock()
        {
            // If the block cannot be built, the message goes only to debug output and TargetBlock
            // keeps its previous value.
            try
            {
                // Null chunks are dropped here, so ConsumeChunk only ever sees the array of a real
                // chunk.
                TargetBlock = new ActionBlock<IChunk<T>>(x => { if (x != null) ConsumeChunk(x.Data); });
            }
            catch (Exception ex)
            {
                System.Diagnostics.Debug.WriteLine(ex.Message);
            }
        }
    }
}
