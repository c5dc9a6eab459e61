/*
 * Three modes: Independent is 0, while Hart5 and Hart7 equal 5 and 7.
 */
namespace Solmera.Dalnoren.Hart
{
    public enum HartMode
    {
        Independent,
        Hart5 = 5,
        Hart7 = 7
    }
}
