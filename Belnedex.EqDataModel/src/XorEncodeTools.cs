/*
 * Masks a byte buffer by XORing each byte with the UTF-8 bytes of a password, repeating the
 * password as needed. Running it again with the same password restores the input, since XOR undoes
 * itself.
 */
using System;
using System.Text;

namespace Belnedex.Seacd.Logic
{
    public static class XorEncodeTools
    {
        public static Byte[] EncodeBytes(Byte[] sourceBytes, String passWord)
        {
            Byte[] encodeBytes = null;

            // Null or empty input, or a null or empty password, yields null rather than an empty
            // array.
            Boolean paraOk = (
                sourceBytes != null &&
                0 < sourceBytes.Length &&
                passWord != null &&
                0 < passWord.Length
                );

            if (paraOk == true)
            {
                encodeBytes = new Byte[sourceBytes.Length];
                Byte[] passWordBytes = Encoding.UTF8.GetBytes(passWord);

                Int32 wordIndex = 0;
                for (Int32 index = 0; index < sourceBytes.Length; index++)
                {
                    encodeBytes[index] = (Byte)(sourceBytes[index] ^ passWordBytes[wordIndex]);
                    wordIndex++;

                    // Wraps the password: with three password bytes, source byte 3 reuses password
                    // byte 0.
                    if (wordIndex >= passWordBytes.Length)
                    {
                        wordIndex = 0;
                    }
                }
            }

            return encodeBytes;
        }
    }
}
