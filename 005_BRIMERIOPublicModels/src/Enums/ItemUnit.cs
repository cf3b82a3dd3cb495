/*
 * Item units numbered from 0, so Unknown is the default.
 */
namespace BRIMERIO.PublicModels.Enums
{
    public enum ItemUnit
    {
        Unknown,
        Liter,
        Gallon,
        Piece
    }
}
