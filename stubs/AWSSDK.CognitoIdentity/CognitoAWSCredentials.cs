// Sign-in stand-in for AWSSDK.CognitoIdentity's CognitoAWSCredentials (not served): no identity
// pool is asked; it gives the fixed local credentials (access key "local", secret "local") that
// the local stand-in server accepts.
using Amazon.Runtime;

namespace Amazon.CognitoIdentity
{
    public class CognitoAWSCredentials : AWSCredentials
    {
        public CognitoAWSCredentials(string identityPoolId, RegionEndpoint region)
        {
        }

        public override ImmutableCredentials GetCredentials()
        {
            return new ImmutableCredentials("local", "local", null);
        }
    }
}
