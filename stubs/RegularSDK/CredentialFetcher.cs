/*
 * Stand-in for RegularSDK's sign-in: CredentialFetcher hands back the signed-in user's credential,
 * read from the setting REGULARSDK_CREDENTIAL ("token;user_id;mobile_number"). With no such
 * setting nobody is signed in and TryFetchCredential throws CredentialNotFoundException, as its
 * callers expect.
 */
using System;

namespace RegularSDK
{
    public class CredentialNotFoundException : Exception
    {
        public CredentialNotFoundException(string message) : base(message) { }
    }

    public static class CredentialFetcher
    {
        public class Credential
        {
            public string token;
            public int user_id;
            public string mobile_number;
        }

        public static Credential TryFetchCredential()
        {
            string setting = Environment.GetEnvironmentVariable("REGULARSDK_CREDENTIAL");
            if (string.IsNullOrEmpty(setting)) throw new CredentialNotFoundException("No credential is stored.");
            string[] parts = setting.Split(';');
            int userId;
            if (parts.Length != 3 || !int.TryParse(parts[1], out userId))
                throw new CredentialNotFoundException("The stored credential is not valid.");
            return new Credential { token = parts[0], user_id = userId, mobile_number = parts[2] };
        }
    }
}
