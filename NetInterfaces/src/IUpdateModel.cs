/*
 * Contract for models that take data of type T, clear it, and switch activity.
 */
namespace NetInterfaces
{
    public interface IUpdateModel<T>
    {
        void UpdateData(T data);
        void ClearData(bool exparied);
        bool IsActive { get; set; }
    }
}
