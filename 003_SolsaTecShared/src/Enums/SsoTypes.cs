/*
 * String keys equal to the BIFSSSOType member names BLACKDIAMOND and WOVE.
 */
namespace SolsaTec.Shared.Enums
{
    public static class SsoTypes
    {
        public const string BlackDiamond = "BLACKDIAMOND";
        public const string Wove = "WOVE";
    }
}
