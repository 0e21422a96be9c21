using System;
using System.Numerics;
using System.Security.Cryptography;

namespace BelneDor.Account
{
    /// <summary>
    /// The tunnel's WireGuard key pair: X25519 (RFC 7748), keys of 32 bytes written in base64.
    /// </summary>
    public static class Curve25519
    {
        private static readonly BigInteger P = BigInteger.Pow(2, 255) - 19;

        /// <summary>
        /// A new private key and its public key.
        /// </summary>
        public static Tuple<string, string> NewKeyPair()
        {
            byte[] privateKey = new byte[32];
            using (RandomNumberGenerator random = RandomNumberGenerator.Create())
            {
                random.GetBytes(privateKey);
            }
            privateKey[0] &= 248;
            privateKey[31] &= 127;
            privateKey[31] |= 64;
            return Tuple.Create(Convert.ToBase64String(privateKey), Convert.ToBase64String(PublicKey(privateKey)));
        }

        /// <summary>
        /// The public key of a private key: the scalar times the base point u = 9.
        /// </summary>
        public static byte[] PublicKey(byte[] privateKey)
        {
            byte[] k = (byte[])privateKey.Clone();
            k[0] &= 248;
            k[31] &= 127;
            k[31] |= 64;
            BigInteger x1 = 9, x2 = 1, z2 = 0, x3 = 9, z3 = 1;
            int swap = 0;
            for (int t = 254; t >= 0; t--)
            {
                int bit = (k[t >> 3] >> (t & 7)) & 1;
                swap ^= bit;
                if (swap == 1)
                {
                    BigInteger x = x2; x2 = x3; x3 = x;
                    BigInteger z = z2; z2 = z3; z3 = z;
                }
                swap = bit;
                BigInteger a = x2 + z2, aa = Mod(a * a), b = x2 - z2, bb = Mod(b * b), e = aa - bb;
                BigInteger da = Mod((x3 - z3) * a), cb = Mod((x3 + z3) * b);
                x3 = Mod((da + cb) * (da + cb));
                z3 = Mod(x1 * Mod((da - cb) * (da - cb)));
                x2 = Mod(aa * bb);
                z2 = Mod(e * (aa + 121665 * e));
            }
            if (swap == 1)
            {
                x2 = x3;
                z2 = z3;
            }
            byte[] u = Mod(x2 * BigInteger.ModPow(z2, P - 2, P)).ToByteArray();
            byte[] result = new byte[32];
            Array.Copy(u, result, Math.Min(32, u.Length));
            return result;
        }

        private static BigInteger Mod(BigInteger value)
        {
            BigInteger r = value % P;
            return r.Sign < 0 ? r + P : r;
        }
    }
}
