/*
 * Computes MD5 hashes through the PCLCrypto provider, which each constructor call stores in a
 * static field.
 */
using DataModel.Interfaces;
using PCLCrypto;
using System;

namespace EldaDor.Services
{
    internal class Md5HashAlgorithm : IMd5Algorithm
    {
        private static IHashAlgorithmProvider _hashAlgorithmProvider;

        public Md5HashAlgorithm()
        {
            _hashAlgorithmProvider = WinRTCrypto.HashAlgorithmProvider.OpenAlgorithm(HashAlgorithm.Md5);
        }

        public int HashLength => _hashAlgorithmProvider.HashLength;

        public byte[] ComputeHash(byte[] plain)
        {
            return _hashAlgorithmProvider.HashData(plain);
        }

        public string ComputeMagicNumber(byte[] payload)
        {
            var hash = ComputeHash(payload);
            // A 16-byte MD5 hash gives 24 Base64 characters ending in two padding signs; keeping
            // the first 22 drops only the padding.
            return Convert.ToBase64String(hash).Substring(0, 22);
        }
    }
}
