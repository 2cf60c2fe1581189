/*
 * Singleton holding the sm2p256v1 curve, base point G and order n from BouncyCastle's
 * GMNamedCurves, plus a key pair generator over them; the private constructor leaves Instance as
 * the only way to reach it.
 */
using Org.BouncyCastle.Asn1.GM;
using Org.BouncyCastle.Crypto.Generators;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Math;
using Org.BouncyCastle.Math.EC;
using Org.BouncyCastle.Security;

namespace XFrame.Security
{
    /// <summary>
    /// SM2 推荐曲线 sm2p256v1 的参数
    /// </summary>
    public class SM2
    {
        private static readonly SM2 _instance = new SM2();

        public static SM2 Instance
        {
            get { return _instance; }
        }

        public readonly ECCurve ecc_curve;
        public readonly ECPoint ecc_point_g;
        public readonly BigInteger ecc_n;
        public readonly ECKeyPairGenerator ecc_key_pair_generator;

        private SM2()
        {
            var parameters = GMNamedCurves.GetByName("sm2p256v1");
            ecc_curve = parameters.Curve;
            ecc_point_g = parameters.G;
            ecc_n = parameters.N;

            var domain = new ECDomainParameters(ecc_curve, ecc_point_g, ecc_n);
            ecc_key_pair_generator = new ECKeyPairGenerator();
            // Seeded with SecureRandom; Cipher.Init_enc draws each per-message key pair from this
            // shared generator.
            ecc_key_pair_generator.Init(new ECKeyGenerationParameters(domain, new SecureRandom()));
        }
    }
}
