// Stand-in for the "Jwt" namespace that the code calls (no package with that namespace is served):
// the static JsonWebToken API, handed on to the JWT 9.0.3 package, which does the signing and verifying.
using JWT;
using JWT.Algorithms;
using JWT.Serializers;

namespace Jwt
{
    public enum JwtHashAlgorithm
    {
        HS512
    }

    public class SignatureVerificationException : Exception
    {
        public SignatureVerificationException(string message, Exception inner) : base(message, inner) { }
    }

    public static class JsonWebToken
    {
        private static readonly IJsonSerializer _Serializer = new JsonNetSerializer();
        private static readonly IBase64UrlEncoder _UrlEncoder = new JwtBase64UrlEncoder();

        /// <summary>Signs the payload (serialized as JSON) with the key and returns the token.</summary>
        public static string Encode(object payload, string key, JwtHashAlgorithm algorithm)
        {
            var encoder = new JwtEncoder(new HMACSHA512Algorithm(), _Serializer, _UrlEncoder);
            return encoder.Encode(payload, key);
        }

        /// <summary>Returns the JSON payload of the token; with verify the signature must match the key.</summary>
        public static string Decode(string token, string key, bool verify)
        {
            var decoder = new JwtDecoder(_Serializer, new JwtValidator(_Serializer, new UtcDateTimeProvider()), _UrlEncoder,
                                         new HMACSHAAlgorithmFactory());
            try
            {
                return decoder.Decode(token, key, verify);
            }
            catch (JWT.Exceptions.SignatureVerificationException ex)
            {
                throw new SignatureVerificationException(ex.Message, ex);
            }
        }

    }
}
