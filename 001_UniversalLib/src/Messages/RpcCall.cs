/*
 * Describes one remote call: a generated ID, the function name, wrapped arguments and the name of
 * a callback function.
 */
namespace UniversalLib.Messages
{
    using System;
    using System.Linq;
    using System.Text;

    [Serializable]
    public class RpcCall
    {
        #region Fields

        public string ID;

        public string FunctionName;

        public RpcArgument[] Args;

        public string CallbackFunctionName;

        #endregion

        #region Constructors and Destructors

        public RpcCall()
        {
        }

        public RpcCall(string funcName, string callbackFuncName, object[] args)
        {
            // Guid.ToString gives 36 characters, so the Substring(0, 8) in ToString has enough to
            // work with.
            this.ID = Guid.NewGuid().ToString();
            this.FunctionName = funcName;
            // A null argument array becomes an empty one, so ToString on a call built here can
            // loop over Args.
            this.Args = args == null ? new RpcArgument[0] : args.Select(a => new RpcArgument(a)).ToArray();
            this.CallbackFunctionName = callbackFuncName;
        }

        #endregion

        #region Public Methods and Operators

        public override string ToString()
        {
            StringBuilder argString = new StringBuilder();
            foreach (RpcArgument arg in this.Args)
                argString.Append(argString.Length == 0 ? arg.ToString() : ", " + arg);

            return string.Format("{{ {0}({1}); ID {2} }}", this.FunctionName, argString, (this.ID?.Substring(0, 8) ?? "null"));
        }

        #endregion
    }
}
