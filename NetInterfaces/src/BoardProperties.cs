/*
 * Declares a class whose one private method has an empty body.
 */
namespace NetInterfaces
{ 
public class BoardProperties
    {
        void UpdateBoardProperties()
        {
        }
    }
}
