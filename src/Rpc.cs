using System.Collections.Generic;
using System.Text.Json;

namespace LormeDor.Binaries.ExternalOperations.RPC
{
    /// <summary>
    /// The answer of an external operation, read back by a caller in another process.
    /// </summary>
    public class RpcResponse
    {
        public bool Success { get; set; }

        public RpcException Exception { get; set; }

        public Dictionary<string, object> Params { get; set; }
    }

    public class RpcException
    {
        public RpcException(string message)
        {
            Message = message;
        }

        public string Message { get; }
    }

    public static class Helper
    {
        public static byte[] ResponseToByteArray(RpcResponse response)
        {
            return JsonSerializer.SerializeToUtf8Bytes(response);
        }
    }
}
