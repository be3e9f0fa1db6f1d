/*
 * Image kinds, with None as the zero default value.
 */
using System;
using System.Security.Cryptography;

namespace Intel.Alrovel.Common.Display
{
    [Serializable]
    public enum AlrovelImageType
    {
        None,
        Gray8,
        Rgb24,
        Rgb32,
        Jpeg,
        Png
    }
}
