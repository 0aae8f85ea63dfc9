/*
 * Reversible string encryption with DES in the provider's default mode, using the key and IV in
 * the static fields. DESEncrypt writes the text through a CryptoStream and returns the ciphertext
 * as Base64, and DESDecrypt reverses this. Both depend on the same key and IV, so text encrypted
 * with other key material throws on decrypt or comes back as wrong text.
 */
using System;
using System.Security.Cryptography;
using System.Text;

public sealed class StringSecurity
{
    private static byte[] key = Encoding.ASCII.GetBytes("KEYHOLDR");
    private static byte[] iv = Encoding.ASCII.GetBytes("11335577");

    /// <summary>
    /// DES算法加密
    /// </summary>
    /// <param name="inputString"></param>
    /// <returns></returns>
    public static string DESEncrypt(string inputString)
    {
        System.IO.MemoryStream mStream = null;
        System.Security.Cryptography.CryptoStream cStream = null;
        System.IO.StreamWriter sWriter = null;
        DESCryptoServiceProvider DES = new DESCryptoServiceProvider();
        try
        {
            mStream = new System.IO.MemoryStream();
            cStream = new System.Security.Cryptography.CryptoStream(mStream, DES.CreateEncryptor(key, iv), CryptoStreamMode.Write);
            sWriter = new System.IO.StreamWriter(cStream);
            // StreamWriter encodes as UTF-8 by default, and the StreamReader in DESDecrypt reads
            // it back the same way.
            sWriter.Write(inputString);
            sWriter.Flush();
            // Flushing the writer and then the final block pushes the padded last block into
            // mStream before it is read.
            cStream.FlushFinalBlock();
            // GetBuffer returns the whole backing array, which can be longer than the data, so
            // Length limits the Base64 to the real ciphertext bytes.
            return Convert.ToBase64String(mStream.GetBuffer(), 0, (int)mStream.Length);
        }
        finally
        {
            if (null != sWriter)
            {
                sWriter.Close();
            }
            if (null != cStream)
            {
                cStream.Close();
            }
            if (null != mStream)
            {
                mStream.Close();
            }
        }
    }

    /// <summary>
    /// DES算法解密
    /// </summary>
    /// <param name="inputString"></param>
    /// <returns></returns>
    public static string DESDecrypt(string inputString)
    {
        System.IO.MemoryStream mStream = null;
        System.Security.Cryptography.CryptoStream cStream = null;
        System.IO.StreamReader sReader = null;
        DESCryptoServiceProvider DES = new DESCryptoServiceProvider();
        try
        {
            // Input that is not valid Base64 throws here, before any decryption starts.
            mStream = new System.IO.MemoryStream(Convert.FromBase64String(inputString));
            cStream = new System.Security.Cryptography.CryptoStream(mStream, DES.CreateDecryptor(key, iv), CryptoStreamMode.Read);
            sReader = new System.IO.StreamReader(cStream);
            return sReader.ReadToEnd();
        }
        finally
        {
            if (null != sReader)
            {
                sReader.Close();
            }
            if (null != cStream)
            {
                cStream.Close();
            }
            if (null != mStream)
            {
                mStream.Close();
            }
        }
    }
}
