/*
 * Stores strings on disk in encrypted form and reads them back. Each method is a single expression
 * joining System.IO.File with one CryptoHelper method. A writer first turns the contents into a
 * string with a CryptoHelper encryption method, then writes that string over the file at the path.
 * A reader loads the whole file as text, passes it to a CryptoHelper decryption method and returns
 * whatever comes back. The class has no fields, so calls share no state and can run in any order.
 * Writer and reader numbers run on their own, so a WriteTextFileNN and a ReadTextFileNN with the
 * same number are not a pair; the CryptoHelper method a file was written with decides which reader
 * can recover it.
 */
using System.Security.Cryptography;
using UnityEngine;
using UnityEngine.UI;
using System.Runtime;

/// <summary>
/// Every method is public and per-instance but touches no instance data. Any instance gives the
/// same results, whether it is shared or created for each call.
/// </summary>
public class TextFileTransformer
{
    /// <summary>
    /// Most writers here have this exact body: EncryptPayloadFixedIterations followed by
    /// File.WriteAllText. The result is a file that holds only the CryptoHelper output, with
    /// nothing added to it.
    /// </summary>
    public void WriteTextFile01(string path, string contents)
    {
        // The encryption is an argument, so it runs before WriteAllText opens the path. If it
        // throws, any existing file keeps its old contents. A null or empty path is rejected by
        // WriteAllText only after the encryption work is done. Once writing starts, WriteAllText
        // creates the file or truncates it, then writes UTF-8 with no byte order mark.
        System.IO.File.WriteAllText(path, CryptoHelper.EncryptPayloadFixedIterations(contents));
    }

    /// <summary>
    /// ReadAllText loads the entire file and closes it before decryption begins, so the file is not
    /// held open while CryptoHelper works. A missing file or directory throws from ReadAllText, and
    /// CryptoHelper is never reached.
    /// </summary>
    public string ReadTextFile01(string path)
    {
        return CryptoHelper.DecryptWithDerivedKeyReadAt(System.IO.File.ReadAllText(path));
    }

    public void WriteTextFile02(string path, string contents)
    {
        System.IO.File.WriteAllText(path, CryptoHelper.EncryptPayloadFixedIterations(contents));
    }

    /// <summary>
    /// Differs from ReadTextFile01 only in calling DecryptWithDerivedKeyOffset. On the writing
    /// side, only WriteTextFile14 uses the matching name stem, through EncryptWithDerivedKeyOffset.
    /// </summary>
    public string ReadTextFile02(string path)
    {
        return CryptoHelper.DecryptWithDerivedKeyOffset(System.IO.File.ReadAllText(path));
    }

    public void WriteTextFile03(string path, string contents)
    {
        System.IO.File.WriteAllText(path, CryptoHelper.EncryptPayloadFixedIterations(contents));
    }

    public void WriteTextFile04(string path, string contents)
    {
        System.IO.File.WriteAllText(path, CryptoHelper.EncryptPayloadFixedIterations(contents));
    }

    public void WriteTextFile05(string path, string contents)
    {
        System.IO.File.WriteAllText(path, CryptoHelper.EncryptPayloadFixedIterations(contents));
    }

    /// <summary>
    /// DecryptEnvelope is the reader most methods here use. ReadAllText goes by a byte order mark
    /// if one is present and otherwise reads UTF-8, which matches how the writers saved the text.
    /// So the string that reaches DecryptEnvelope equals the one a writer produced, as long as
    /// nothing else changed the file.
    /// </summary>
    public string ReadTextFile03(string path)
    {
        return CryptoHelper.DecryptEnvelope(System.IO.File.ReadAllText(path));
    }

    public string ReadTextFile04(string path)
    {
        return CryptoHelper.DecryptEnvelope(System.IO.File.ReadAllText(path));
    }

    public void WriteTextFile06(string path, string contents)
    {
        System.IO.File.WriteAllText(path, CryptoHelper.EncryptPayloadFixedIterations(contents));
    }

    public void WriteTextFile07(string path, string contents)
    {
        System.IO.File.WriteAllText(path, CryptoHelper.EncryptPayloadFixedIterations(contents));
    }

    public string ReadTextFile05(string path)
    {
        return CryptoHelper.DecryptEnvelope(System.IO.File.ReadAllText(path));
    }

    public string ReadTextFile06(string path)
    {
        return CryptoHelper.DecryptEnvelope(System.IO.File.ReadAllText(path));
    }

    public void WriteTextFile08(string path, string contents)
    {
        System.IO.File.WriteAllText(path, CryptoHelper.EncryptPayloadFixedIterations(contents));
    }

    public string ReadTextFile07(string path)
    {
        return CryptoHelper.DecryptEnvelope(System.IO.File.ReadAllText(path));
    }

    public void WriteTextFile09(string path, string contents)
    {
        System.IO.File.WriteAllText(path, CryptoHelper.EncryptPayloadFixedIterations(contents));
    }

    public void WriteTextFile10(string path, string contents)
    {
        System.IO.File.WriteAllText(path, CryptoHelper.EncryptPayloadFixedIterations(contents));
    }

    public string ReadTextFile08(string path)
    {
        return CryptoHelper.DecryptEnvelope(System.IO.File.ReadAllText(path));
    }

    public string ReadTextFile09(string path)
    {
        return CryptoHelper.DecryptEnvelope(System.IO.File.ReadAllText(path));
    }

    /// <summary>
    /// Unlike most writers, this one uses EncryptWithDerivedKey. Moving a caller to a different
    /// writer changes the stored form only for files written from then on; files already on disk
    /// keep the form they were written with.
    /// </summary>
    public void WriteTextFile11(string path, string contents)
    {
        System.IO.File.WriteAllText(path, CryptoHelper.EncryptWithDerivedKey(contents));
    }

    public string ReadTextFile10(string path)
    {
        return CryptoHelper.DecryptEnvelope(System.IO.File.ReadAllText(path));
    }

    public void WriteTextFile12(string path, string contents)
    {
        System.IO.File.WriteAllText(path, CryptoHelper.EncryptPayloadFixedIterations(contents));
    }

    /// <summary>
    /// Has the same body as ReadTextFile01, so a caller can use either one with no change in
    /// result.
    /// </summary>
    public string ReadTextFile11(string path)
    {
        return CryptoHelper.DecryptWithDerivedKeyReadAt(System.IO.File.ReadAllText(path));
    }

    public string ReadTextFile12(string path)
    {
        return CryptoHelper.DecryptEnvelope(System.IO.File.ReadAllText(path));
    }

    public void WriteTextFile13(string path, string contents)
    {
        System.IO.File.WriteAllText(path, CryptoHelper.EncryptPayloadFixedIterations(contents));
    }

    /// <summary>
    /// The only writer that uses EncryptWithDerivedKeyOffset, which shares its name stem with the
    /// decryption used by ReadTextFile02.
    /// </summary>
    public void WriteTextFile14(string path, string contents)
    {
        System.IO.File.WriteAllText(path, CryptoHelper.EncryptWithDerivedKeyOffset(contents));
    }

    public string ReadTextFile13(string path)
    {
        return CryptoHelper.DecryptEnvelope(System.IO.File.ReadAllText(path));
    }

    /// <summary>
    /// Calls DecryptWithDerivedKeyTail, as ReadTextFile48 also does. The two methods give the same
    /// result for the same file.
    /// </summary>
    public string ReadTextFile14(string path)
    {
        return CryptoHelper.DecryptWithDerivedKeyTail(System.IO.File.ReadAllText(path));
    }

    public string ReadTextFile15(string path)
    {
        return CryptoHelper.DecryptEnvelope(System.IO.File.ReadAllText(path));
    }

    public void WriteTextFile15(string path, string contents)
    {
        System.IO.File.WriteAllText(path, CryptoHelper.EncryptPayloadFixedIterations(contents));
    }

    public string ReadTextFile16(string path)
    {
        return CryptoHelper.DecryptEnvelope(System.IO.File.ReadAllText(path));
    }

    public string ReadTextFile17(string path)
    {
        return CryptoHelper.DecryptEnvelope(System.IO.File.ReadAllText(path));
    }

    public void WriteTextFile16(string path, string contents)
    {
        System.IO.File.WriteAllText(path, CryptoHelper.EncryptPayloadFixedIterations(contents));
    }

    public string ReadTextFile18(string path)
    {
        return CryptoHelper.DecryptEnvelope(System.IO.File.ReadAllText(path));
    }

    public void WriteTextFile17(string path, string contents)
    {
        System.IO.File.WriteAllText(path, CryptoHelper.EncryptPayloadFixedIterations(contents));
    }

    public void WriteTextFile18(string path, string contents)
    {
        System.IO.File.WriteAllText(path, CryptoHelper.EncryptPayloadFixedIterations(contents));
    }

    public void WriteTextFile19(string path, string contents)
    {
        System.IO.File.WriteAllText(path, CryptoHelper.EncryptPayloadFixedIterations(contents));
    }

    public string ReadTextFile19(string path)
    {
        return CryptoHelper.DecryptEnvelope(System.IO.File.ReadAllText(path));
    }

    public string ReadTextFile20(string path)
    {
        return CryptoHelper.DecryptEnvelope(System.IO.File.ReadAllText(path));
    }

    public void WriteTextFile20(string path, string contents)
    {
        System.IO.File.WriteAllText(path, CryptoHelper.EncryptPayloadFixedIterations(contents));
    }

    public void WriteTextFile21(string path, string contents)
    {
        System.IO.File.WriteAllText(path, CryptoHelper.EncryptPayloadFixedIterations(contents));
    }

    public string ReadTextFile21(string path)
    {
        return CryptoHelper.DecryptEnvelope(System.IO.File.ReadAllText(path));
    }

    public string ReadTextFile22(string path)
    {
        return CryptoHelper.DecryptEnvelope(System.IO.File.ReadAllText(path));
    }

    public void WriteTextFile22(string path, string contents)
    {
        System.IO.File.WriteAllText(path, CryptoHelper.EncryptPayloadFixedIterations(contents));
    }

    public void WriteTextFile23(string path, string contents)
    {
        System.IO.File.WriteAllText(path, CryptoHelper.EncryptPayloadFixedIterations(contents));
    }

    public string ReadTextFile23(string path)
    {
        return CryptoHelper.DecryptEnvelope(System.IO.File.ReadAllText(path));
    }

    public void WriteTextFile24(string path, string contents)
    {
        System.IO.File.WriteAllText(path, CryptoHelper.EncryptPayloadFixedIterations(contents));
    }

    /// <summary>
    /// Uses EncryptWithDerivedKeyCbc, as WriteTextFile33 also does. Both produce the same stored
    /// form for the same contents, to the extent CryptoHelper's output for equal input is itself
    /// the same.
    /// </summary>
    public void WriteTextFile25(string path, string contents)
    {
        System.IO.File.WriteAllText(path, CryptoHelper.EncryptWithDerivedKeyCbc(contents));
    }

    public string ReadTextFile24(string path)
    {
        return CryptoHelper.DecryptEnvelope(System.IO.File.ReadAllText(path));
    }

    public void WriteTextFile26(string path, string contents)
    {
        System.IO.File.WriteAllText(path, CryptoHelper.EncryptPayloadFixedIterations(contents));
    }

    public void WriteTextFile27(string path, string contents)
    {
        System.IO.File.WriteAllText(path, CryptoHelper.EncryptPayloadFixedIterations(contents));
    }

    /// <summary>
    /// The only reader that calls DecryptWithDerivedKey. Its name stem matches
    /// EncryptWithDerivedKey, which WriteTextFile11 uses.
    /// </summary>
    public string ReadTextFile25(string path)
    {
        return CryptoHelper.DecryptWithDerivedKey(System.IO.File.ReadAllText(path));
    }

    public void WriteTextFile28(string path, string contents)
    {
        System.IO.File.WriteAllText(path, CryptoHelper.EncryptPayloadFixedIterations(contents));
    }

    /// <summary>
    /// This unnumbered writer has the same body as the numbered EncryptPayloadFixedIterations
    /// writers and behaves exactly like them.
    /// </summary>
    public void WriteTextFile(string path, string contents)
    {
        System.IO.File.WriteAllText(path, CryptoHelper.EncryptPayloadFixedIterations(contents));
    }

    /// <summary>
    /// Calls DecryptWithDerivedKeyStream, as ReadTextFile34 also does, so either one can be used
    /// for these files.
    /// </summary>
    public string ReadTextFile26(string path)
    {
        return CryptoHelper.DecryptWithDerivedKeyStream(System.IO.File.ReadAllText(path));
    }

    public void WriteTextFile30(string path, string contents)
    {
        System.IO.File.WriteAllText(path, CryptoHelper.EncryptPayloadFixedIterations(contents));
    }

    public void WriteTextFile31(string path, string contents)
    {
        System.IO.File.WriteAllText(path, CryptoHelper.EncryptPayloadFixedIterations(contents));
    }

    public void WriteTextFile32(string path, string contents)
    {
        System.IO.File.WriteAllText(path, CryptoHelper.EncryptPayloadFixedIterations(contents));
    }

    public string ReadTextFile27(string path)
    {
        return CryptoHelper.DecryptEnvelope(System.IO.File.ReadAllText(path));
    }

    public void WriteTextFile33(string path, string contents)
    {
        System.IO.File.WriteAllText(path, CryptoHelper.EncryptWithDerivedKeyCbc(contents));
    }

    public string ReadTextFile28(string path)
    {
        return CryptoHelper.DecryptEnvelope(System.IO.File.ReadAllText(path));
    }

    public void WriteTextFile34(string path, string contents)
    {
        System.IO.File.WriteAllText(path, CryptoHelper.EncryptPayloadFixedIterations(contents));
    }

    public string ReadTextFile29(string path)
    {
        return CryptoHelper.DecryptEnvelope(System.IO.File.ReadAllText(path));
    }

    public string ReadTextFile30(string path)
    {
        return CryptoHelper.DecryptEnvelope(System.IO.File.ReadAllText(path));
    }

    public string ReadTextFile31(string path)
    {
        return CryptoHelper.DecryptEnvelope(System.IO.File.ReadAllText(path));
    }

    /// <summary>
    /// The only method that calls DecryptWithDerivedKeyPadded. No writer here has that name stem,
    /// so whether this reader accepts a given file depends only on how CryptoHelper's Padded
    /// decryption treats that text.
    /// </summary>
    public string ReadTextFile32(string path)
    {
        return CryptoHelper.DecryptWithDerivedKeyPadded(System.IO.File.ReadAllText(path));
    }

    /// <summary>
    /// The only method that calls DecryptWithDerivedKeyBlock. The same point as for ReadTextFile32
    /// applies: the result comes entirely from that CryptoHelper method's handling of the file
    /// text.
    /// </summary>
    public string ReadTextFile33(string path)
    {
        return CryptoHelper.DecryptWithDerivedKeyBlock(System.IO.File.ReadAllText(path));
    }

    public string ReadTextFile34(string path)
    {
        return CryptoHelper.DecryptWithDerivedKeyStream(System.IO.File.ReadAllText(path));
    }

    public string ReadTextFile35(string path)
    {
        return CryptoHelper.DecryptEnvelope(System.IO.File.ReadAllText(path));
    }

    public string ReadTextFile36(string path)
    {
        return CryptoHelper.DecryptEnvelope(System.IO.File.ReadAllText(path));
    }

    public string ReadTextFile37(string path)
    {
        return CryptoHelper.DecryptEnvelope(System.IO.File.ReadAllText(path));
    }

    public void WriteTextFile35(string path, string contents)
    {
        System.IO.File.WriteAllText(path, CryptoHelper.EncryptPayloadFixedIterations(contents));
    }

    /// <summary>
    /// Uses EncryptWithDerivedKeySaltIv, as WriteTextFile38 also does. No reader name here shares
    /// the SaltIv stem, so which reader accepts this output is settled inside CryptoHelper.
    /// </summary>
    public void WriteTextFile36(string path, string contents)
    {
        System.IO.File.WriteAllText(path, CryptoHelper.EncryptWithDerivedKeySaltIv(contents));
    }

    public string ReadTextFile38(string path)
    {
        return CryptoHelper.DecryptEnvelope(System.IO.File.ReadAllText(path));
    }

    public string ReadTextFile39(string path)
    {
        return CryptoHelper.DecryptEnvelope(System.IO.File.ReadAllText(path));
    }

    public string ReadTextFile40(string path)
    {
        return CryptoHelper.DecryptEnvelope(System.IO.File.ReadAllText(path));
    }

    public string ReadTextFile41(string path)
    {
        return CryptoHelper.DecryptEnvelope(System.IO.File.ReadAllText(path));
    }

    public void WriteTextFile37(string path, string contents)
    {
        System.IO.File.WriteAllText(path, CryptoHelper.EncryptPayloadFixedIterations(contents));
    }

    public void WriteTextFile38(string path, string contents)
    {
        System.IO.File.WriteAllText(path, CryptoHelper.EncryptWithDerivedKeySaltIv(contents));
    }

    public void WriteTextFile39(string path, string contents)
    {
        System.IO.File.WriteAllText(path, CryptoHelper.EncryptPayloadFixedIterations(contents));
    }

    public string ReadTextFile42(string path)
    {
        return CryptoHelper.DecryptEnvelope(System.IO.File.ReadAllText(path));
    }

    public string ReadTextFile43(string path)
    {
        return CryptoHelper.DecryptEnvelope(System.IO.File.ReadAllText(path));
    }

    public string ReadTextFile44(string path)
    {
        return CryptoHelper.DecryptEnvelope(System.IO.File.ReadAllText(path));
    }

    public string ReadTextFile45(string path)
    {
        return CryptoHelper.DecryptEnvelope(System.IO.File.ReadAllText(path));
    }

    public void WriteTextFile40(string path, string contents)
    {
        System.IO.File.WriteAllText(path, CryptoHelper.EncryptPayloadFixedIterations(contents));
    }

    public string ReadTextFile46(string path)
    {
        return CryptoHelper.DecryptEnvelope(System.IO.File.ReadAllText(path));
    }

    /// <summary>
    /// This unnumbered reader has the same body as the numbered DecryptEnvelope readers around it
    /// and returns the same result for the same file.
    /// </summary>
    public string ReadTextFile(string path)
    {
        return CryptoHelper.DecryptEnvelope(System.IO.File.ReadAllText(path));
    }

    public void WriteTextFile41(string path, string contents)
    {
        System.IO.File.WriteAllText(path, CryptoHelper.EncryptPayloadFixedIterations(contents));
    }

    /// <summary>
    /// A second reader built on DecryptWithDerivedKeyTail, identical to ReadTextFile14.
    /// </summary>
    public string ReadTextFile48(string path)
    {
        return CryptoHelper.DecryptWithDerivedKeyTail(System.IO.File.ReadAllText(path));
    }

    public void WriteTextFile42(string path, string contents)
    {
        System.IO.File.WriteAllText(path, CryptoHelper.EncryptPayloadFixedIterations(contents));
    }

    public string ReadTextFile52(string path)
    {
        return CryptoHelper.DecryptEnvelope(System.IO.File.ReadAllText(path));
    }

    public void WriteTextFile43(string path, string contents)
    {
        System.IO.File.WriteAllText(path, CryptoHelper.EncryptPayloadFixedIterations(contents));
    }

    public string ReadTextFile49(string path)
    {
        return CryptoHelper.DecryptEnvelope(System.IO.File.ReadAllText(path));
    }

    public string ReadTextFile50(string path)
    {
        return CryptoHelper.DecryptEnvelope(System.IO.File.ReadAllText(path));
    }

    public string ReadTextFile51(string path)
    {
        return CryptoHelper.DecryptEnvelope(System.IO.File.ReadAllText(path));
    }

    /// <summary>
    /// Passing null contents gives null to EncryptPayloadFixedIterations, and the outcome then
    /// depends on that method. WriteAllText runs only if it returns. A null return would be written
    /// as an empty file, because WriteAllText treats null contents as empty.
    /// </summary>
    public void WriteTextFile44(string path, string contents)
    {
        System.IO.File.WriteAllText(path, CryptoHelper.EncryptPayloadFixedIterations(contents));
    }
}
