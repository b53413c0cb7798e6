namespace JaltaLio.DataAccess.Database
{
    public static class SmsExtensions
    {
        private const string Gsm7 = "@£$¥èéùìòÇ\nØø\rÅåΔ_ΦΓΛΩΠΨΣΘΞÆæßÉ !\"#¤%&'()*+,-./0123456789:;<=>?¡ABCDEFGHIJKLMNOPQRSTUVWXYZÄÖÑÜ§¿abcdefghijklmnopqrstuvwxyzäöñüà";
        private const string Gsm7Extension = "^{}\\[~]|€\f";

        /// <summary>
        /// Number of SMS parts a text is sent in: 160 characters fit in one part and 153 in each
        /// part of a longer text, or 70 and 67 once a character is outside the GSM 7-bit alphabet
        /// (whose extension characters take two places). extraCharacters are added to the length.
        /// </summary>
        public static int GetPages(string text, int extraCharacters)
        {
            text = text ?? "";
            int length = extraCharacters;
            bool unicode = false;
            foreach (char c in text)
            {
                if (Gsm7.IndexOf(c) >= 0) length++;
                else if (Gsm7Extension.IndexOf(c) >= 0) length += 2;
                else { unicode = true; break; }
            }
            if (unicode) length = text.Length + extraCharacters;
            int single = unicode ? 70 : 160, part = unicode ? 67 : 153;
            return length <= single ? 1 : (length + part - 1) / part;
        }
    }
}
