/*
 * Checks that DESDecrypt returns DESEncrypt's input for empty, ASCII and Chinese text, and that
 * non-empty text comes out changed.
 */
using Xunit;

public class StringSecurityTests
{
    [Theory]
    [InlineData("")]
    [InlineData("player001")]
    [InlineData("少林 武当 峨眉，江湖再见！")]
    public void DecryptGivesTheEncryptedTextBack(string text)
    {
        string secret = StringSecurity.DESEncrypt(text);
        Assert.Equal(text, StringSecurity.DESDecrypt(secret));
        if (text.Length > 0) Assert.NotEqual(text, secret);
    }
}
