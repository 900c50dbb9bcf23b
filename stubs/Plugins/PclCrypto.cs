// Stands in for PCLCrypto: the MD5 hash provider, over System.Security.Cryptography.
namespace PCLCrypto
{
    public enum HashAlgorithm
    {
        Md5
    }

    public interface IHashAlgorithmProvider
    {
        int HashLength { get; }

        byte[] HashData(byte[] data);
    }

    public static class WinRTCrypto
    {
        public static HashAlgorithmProviderFactory HashAlgorithmProvider { get; } = new HashAlgorithmProviderFactory();
    }

    public class HashAlgorithmProviderFactory
    {
        /// <summary>
        /// Ignores the argument and always gives MD5, whereas PCLCrypto opens whichever algorithm
        /// is asked for.
        /// </summary>
        public IHashAlgorithmProvider OpenAlgorithm(HashAlgorithm algorithm)
        {
            return new Md5Provider();
        }
    }

    internal class Md5Provider : IHashAlgorithmProvider
    {
        public int HashLength => 16;

        public byte[] HashData(byte[] data)
        {
            using (var md5 = System.Security.Cryptography.MD5.Create())
            {
                return md5.ComputeHash(data);
            }
        }
    }
}
