/*
 * Carries no data; only its presence on a member can be detected.
 */
namespace UniversalLib
{
    using System;

    public class ServerRpcAttribute : System.Attribute
    {
        #region Constructors and Destructors

        public ServerRpcAttribute()
        {
        }

        #endregion
    }
}
