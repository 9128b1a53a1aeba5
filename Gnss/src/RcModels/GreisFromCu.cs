// Namespace imported by AbstractDmiDecorator; it holds no types.
namespace Gnss.Greis.FromCu
{
}
