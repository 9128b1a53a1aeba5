/*
 * Single-item version of ChunkConsumer: each T posted to TargetBlock is passed to ConsumeChunk by
 * an ActionBlock, which by default handles one item at a time in posting order. Unlike
 * ChunkConsumer there is no null filter and no try/catch around building the block. TargetBlock
 * stays null until InitActionBlock runs, so call it before linking. An exception thrown by
 * ConsumeChunk faults the ActionBlock, which then stops accepting items.
 */
using System.Diagnostics.CodeAnalysis;
using System.Threading.Tasks.Dataflow;

namespace Utilities
{
    [SuppressMessage("StyleCop.CSharp.DocumentationRules", "SA1649:FileHeaderFileNameDocumentationMustMatchTypeName", Justification = "Reviewed. Suppression is OK here.")]
    public interface IConsumer<T>
    {
        ITargetBlock<T> TargetBlock { get; }
    }

    [SuppressMessage("StyleCop.CSharp.DocumentationRules", "SA1649:FileHeaderFileNameDocumentationMustMatchTypeName", Justification = "Reviewed. Suppression is OK here.")]
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1402:FileMayOnlyContainASingleClass", Justification = "Reviewed. Suppression is OK here.")]
    public abstract class Consumer<T> : IConsumer<T>
    {
        [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1404:CodeAnalysisSuppressionMustHaveJustification", Justification = "Reviewed. Suppression is OK here.")]
        public abstract void ConsumeChunk(T data);

        [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1404:CodeAnalysisSuppressionMustHaveJustification", Justification = "Reviewed. Suppression is OK here.")]
        public ITargetBlock<T> TargetBlock { get; protected set; }

        [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1404:CodeAnalysisSuppressionMustHaveJustification", Justification = "Reviewed. Suppression is OK here.")]
        public virtual void InitActionBlock()
        {
            TargetBlock = new ActionBlock<T>(x => ConsumeChunk(x));
        }
    }
}
