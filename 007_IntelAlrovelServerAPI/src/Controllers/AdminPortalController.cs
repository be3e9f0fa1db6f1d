/*
 * Reports the version of the assembly that contains this controller, as a dotted string and as the
 * Version object. It requires no authorization and writes no log. Both values are computed once,
 * when the type is initialized.
 */
using System;
using System.Net.Http;
using System.Reflection;
using System.Web.Http;
using System.Web.Http.Description;
using Intel.Alrovel.Server.BL;
using Intel.Alrovel.Server.BL.AuthFilters;
using Intel.Alrovel.Server.BL.Helpers;
using Intel.Alrovel.Server.BL.Models;
using Intel.Alrovel.Server.BL.Providers;
using Intel.Alrovel.Server.BL.Settings;
using Intel.Alrovel.Server.BL.Utils;
using Intel.Alrovel.Server.DA;
using Intel.Alrovel.Server.LogManager;
using Intel.Alrovel.Server.Model;
using Microsoft.Web.Http;

namespace Intel.Alrovel.Server.API.Controllers
{
    [ApiVersion("1.0")]
    public class AdminPortalController : ApiController
    {
        private static readonly Assembly Reference = typeof(AdminPortalController).Assembly;
        private static readonly Version Version = Reference.GetName().Version;
        /// <summary>
        /// Static fields initialize in textual order, so Reference and Version must stay above this
        /// line. If Version came after it, Version would still be null when ToString ran, and type
        /// initialization would fail.
        /// </summary>
        private static readonly string AdminPortalVersion = ToString();

        private static string ToString()
        {
            return $"{Version.Major}.{Version.Minor}.{Version.Build}.{Version.Revision}";
        }
        [HttpGet, HttpOptions]
        [Route("{version:apiVersion}/admin-portal/version")]
        [Authorization(AuthLevel.None)]
        public object GetCurrentVersion()
        {
            try
            {
                // The anonymous object serializes with the property names AdminPortalVersion and
                // Version.
                return ResponseHelper.CreateSuccessfulResponse(this.Request, new { AdminPortalVersion, Version});
            }
            catch (ApiException ex)
            {
                return ResponseHelper.CreateResponseWithMessage(this.Request, ex.Error);
            }
            catch (Exception)
            {
                return ResponseHelper.CreateResponseWithMessage(this.Request, ApiError.ApplicationError);
            }
        }
    }
}
