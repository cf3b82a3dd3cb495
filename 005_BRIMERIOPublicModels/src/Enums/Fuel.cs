/*
 * Fuel codes with explicit numbers from 0 to 43; each named fuel shares its number with an F-code
 * alias (Petrol and F0001 are both 1), and codes without a named fuel have only the F-name. For a
 * shared number, Enum.ToString may return either name.
 */
namespace BRIMERIO.PublicModels.Enums
{
    public enum Fuel
    {
        Unknown = 0,
        F0000 = 0,
        Petrol = 1,
        F0001 = 1,
        Diesel = 2,
        F0002 = 2,
        F0003 = 3,
        Electric = 4,
        F0004 = 4,
        Lpg = 5,
        F0005 = 5,
        F0006 = 6,
        F0007 = 7,
        F0008 = 8,
        Cng = 9,
        F0009 = 9,
        F0010 = 10,
        Hydrogen = 11,
        F0011 = 11,
        F0012 = 12,
        F0013 = 13,
        F0014 = 14,
        F0015 = 15,
        F0016 = 16,
        F0017 = 17,
        F0018 = 18,
        F0019 = 19,
        Methanol = 20,
        F0020 = 20,
        F0021 = 21,
        F0022 = 22,
        F0023 = 23,
        F0024 = 24,
        F0025 = 25,
        F0026 = 26,
        F0027 = 27,
        F0028 = 28,
        F0029 = 29,
        F0030 = 30,
        F0031 = 31,
        F0032 = 32,
        F0033 = 33,
        F0034 = 34,
        F0035 = 35,
        F0036 = 36,
        F0037 = 37,
        Gas = 38,
        F0038 = 38,
        F0039 = 39,
        F0040 = 40,
        /// <summary>
        /// F9999 shares 41 with Alternative, so casting 9999 to Fuel gives an unnamed value.
        /// </summary>
        Alternative = 41,
        F9999 = 41,
        /// <summary>
        /// Unleaded (42) and Biodiesel (43) have no F-code alias.
        /// </summary>
        Unleaded = 42,
        Biodiesel = 43
    }
}
