// Plain stand-in for the ArabicSupport plugin: ArabicFixer.Fix returns the text as given. Real Arabic shaping
// (joining forms, reversal, Hindu digits) would outgrow its one caller, the "عربى" label of the language dropdown.
namespace ArabicSupport
{
    public static class ArabicFixer
    {
        public static string Fix(string str, bool showTashkeel, bool useHinduNumbers)
        {
            return str;
        }
    }
}
