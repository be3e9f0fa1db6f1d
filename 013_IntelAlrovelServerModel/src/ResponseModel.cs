/*
 * Wraps a response: 16-bit code, success flag and untyped data object.
 */
using System;

namespace Intel.Alrovel.Server.Model
{
    public class ResponseModel
    {
        public Int16 Code { get; set; }

        public bool Success { get; set; }

        public object Data { get; set; }
    }
}
