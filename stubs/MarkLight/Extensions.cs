// Stand-in for MarkLight's extension methods (the int Clamp that its example data calls).
namespace MarkLight
{
    public static class Extensions
    {
        public static int Clamp(this int value, int min, int max) => value < min ? min : value > max ? max : value;
    }
}
