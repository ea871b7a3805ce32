// Stand-in for the obfuscator's string table of the shipped build. The hidden strings are not
// decoded and no text is put in their place: it returns the number it is given, as text.
namespace A
{
    public static class cfc717a555b4602c010d346755f8b5522
    {
        public static string c02e5d7ebf69e5c62e4ef9bbc1397264a(int id) => id.ToString();
    }
}
