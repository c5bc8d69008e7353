/*
 * Handler that returns a SecretString when the client needs a secret.
 */
using System;

namespace IxdaZo
{
    public delegate global::IxdaZo.SecretString NeedSecretStringHandler(Object sender);
}
