/*
 * Left maps to -1 and Right to +1, so an int cast yields a signed speed multiplier.
 */
namespace TaldeRia
{
    internal enum FaceDirection
    {
        Left = -1,
        Right = 1
    }
}
