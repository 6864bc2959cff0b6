/*
 * Encrypts and decrypts strings and whole files with DES, using the key and IV held as strings on
 * the instance. Each call turns those strings into bytes with Encoding.Default, builds a new
 * DESCryptoServiceProvider and pushes the input through a write-mode CryptoStream, so setting Key
 * or IV affects only later calls. Strings travel as Base64 text and files as raw bytes; the
 * one-argument file overloads overwrite the source in place.
 */
using System;
using System.Text;
using System.Security.Cryptography;
using System.IO;

public class DES : Singleton<DES>
{
    /// <summary>
    /// Both fields are re-encoded with Encoding.Default on every call, so the bytes used can differ
    /// between platforms whose default code pages differ.
    /// </summary>
    private string myiv = "CHANGEME_IV0";
    private string mykey = "CHANGEME";
    public string IV
    {
        set { myiv = value; }
        get { return myiv; }
    }
    public string Key
    {
        set { mykey = value; }
        get { return mykey; }
    }

    /// <summary>
    /// Encodes the text with Encoding.Default, encrypts it in the provider's default CBC mode with
    /// PKCS7 padding and returns Base64; padding adds 1 to 8 bytes, so 5 input bytes give 8 cipher
    /// bytes and 12 Base64 characters, while 8 input bytes give 16 cipher bytes and 24 characters.
    /// </summary>
    public string Encrypt(string sourceString)
    {
        byte[] btKey = Encoding.Default.GetBytes(mykey);
        byte[] btIV = Encoding.Default.GetBytes(myiv);
        DESCryptoServiceProvider des = new DESCryptoServiceProvider();
        using (MemoryStream ms = new MemoryStream())
        {
            byte[] inData = Encoding.Default.GetBytes(sourceString);
            try
            {
                using (CryptoStream cs = new CryptoStream(ms, des.CreateEncryptor(btKey, btIV), CryptoStreamMode.Write))
                {
                    cs.Write(inData, 0, inData.Length);
                    cs.FlushFinalBlock();
                }

                return Convert.ToBase64String(ms.ToArray());
            }
            catch
            {
                // Rethrows the original exception unchanged, keeping its stack trace.
                throw;
            }
        }
    }

    /// <summary>
    /// DES解密字符串
    /// </summary>
    /// <param name="encryptedString">待解密的字符串</param>
    /// <returns>解密后的字符串</returns>
    public string Decrypt(string encryptedString)
    {
        byte[] btKey = Encoding.Default.GetBytes(mykey);
        byte[] btIV = Encoding.Default.GetBytes(myiv);
        DESCryptoServiceProvider des = new DESCryptoServiceProvider();

        using (MemoryStream ms = new MemoryStream())
        {
            // FromBase64String runs outside the try and throws FormatException on non-Base64 text;
            // a wrong key or IV, or altered ciphertext, usually surfaces as a
            // CryptographicException from FlushFinalBlock when the padding check fails.
            byte[] inData = Convert.FromBase64String(encryptedString);
            try
            {
                using (CryptoStream cs = new CryptoStream(ms, des.CreateDecryptor(btKey, btIV), CryptoStreamMode.Write))
                {
                    cs.Write(inData, 0, inData.Length);
                    cs.FlushFinalBlock();
                }

                // Decodes with Encoding.Default to mirror Encrypt, so text round-trips only when
                // both sides share the same default code page.
                return Encoding.Default.GetString(ms.ToArray());
            }
            catch
            {
                throw;
            }
        }
    }

    /// <summary>
    /// DES加密文件
    /// </summary>
    /// <param name="sourceFile">待加密的文件路径</param>
    /// <param name="destFile">加密后的文件路径</param>
    public void EncryptFile(string sourceFile, string destFile)
    {
        if (!File.Exists(sourceFile))
            throw new FileNotFoundException("指定的文件路径不存在！", sourceFile);

        byte[] btKey = Encoding.Default.GetBytes(mykey);
        byte[] btIV = Encoding.Default.GetBytes(myiv);
        DESCryptoServiceProvider des = new DESCryptoServiceProvider();
        // The whole source is read into memory before destFile is opened with FileMode.Create,
        // which truncates it; this order is what lets source and destination be the same path.
        byte[] inData = File.ReadAllBytes(sourceFile);


        using (FileStream fout = new FileStream(destFile, FileMode.Create, FileAccess.Write))
        {
            try
            {
                using (CryptoStream cs = new CryptoStream(fout, des.CreateEncryptor(btKey, btIV), CryptoStreamMode.Write))
                {
                    cs.Write(inData, 0, inData.Length);
                    cs.FlushFinalBlock();
                }
            }
            catch
            {
                throw;
            }
            finally
            {
                fout.Close();
            }
        }
    }

    /// <summary>
    /// Encrypts in place, relying on the two-argument overload reading the full file before
    /// truncating it.
    /// </summary>
    public void EncryptFile(string sourceFile)
    {
        EncryptFile(sourceFile, sourceFile);
    }

    /// <summary>
    /// DES解密文件
    /// </summary>
    /// <param name="sourceFile">待解密的文件路径</param>
    /// <param name="destFile">解密后的文件路径</param>
    public void DecryptFile(string sourceFile, string destFile)
    {
        if (!File.Exists(sourceFile))
            throw new FileNotFoundException("指定的文件路径不存在！", sourceFile);

        byte[] btKey = Encoding.Default.GetBytes(mykey);
        byte[] btIV = Encoding.Default.GetBytes(myiv);
        DESCryptoServiceProvider des = new DESCryptoServiceProvider();
        byte[] inData = File.ReadAllBytes(sourceFile);

        using (FileStream fout = new FileStream(destFile, FileMode.Create, FileAccess.Write))
        {
            try
            {
                using (CryptoStream cs = new CryptoStream(fout, des.CreateDecryptor(btKey, btIV), CryptoStreamMode.Write))
                {
                    cs.Write(inData, 0, inData.Length);
                    cs.FlushFinalBlock();
                }
            }
            catch
            {
                throw;
            }
            finally
            {
                fout.Close();
            }
        }
    }

    /// <summary>
    /// Decrypts in place; if decryption throws, the file has already been truncated and holds only
    /// what the CryptoStream wrote before the error.
    /// </summary>
    public void DecryptFile(string sourceFile)
    {
        DecryptFile(sourceFile, sourceFile);
    }
}
