/*
 * Declares an empty public class with no fields, methods, base type or attributes.
 */
using Intel.Alrovel.Server.BL.Helpers;
using System.Net.Http;
using System.Web.Http.ModelBinding;
using Intel.Alrovel.Server.BL;
using Intel.Alrovel.Server.BL.Providers;
using Intel.Alrovel.Server.DA;
using Intel.Alrovel.Server.Model;
using Newtonsoft.Json;

namespace Intel.Alrovel.Server.API.FilterAttributes
{
    public class DeviceAuthorizeActivity
    {

    }
}
