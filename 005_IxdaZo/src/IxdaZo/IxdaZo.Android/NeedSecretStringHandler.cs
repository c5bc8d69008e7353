using System;

namespace IxdaZo
{
    public delegate IxdaZo.SecretString NeedSecretStringHandler(Object sender);
}
