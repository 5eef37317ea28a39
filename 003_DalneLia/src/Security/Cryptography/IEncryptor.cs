namespace DalneLia.Security.Cryptography
{
    public interface IEncryptor
    {
        string Sign(string plainText);

        bool Verify(string plainText, string cipher);
    }
}
