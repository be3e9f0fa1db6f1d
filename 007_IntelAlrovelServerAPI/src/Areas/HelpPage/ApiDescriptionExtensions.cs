/*
 * Builds a readable, URL-friendly identifier for a Web API action. It splits the action's relative
 * path at '?', flattens the route template and appends the names of the query parameters.
 */
using System;
using System.Linq;
using System.Text;
using System.Web;
using System.Web.Http;
using System.Web.Http.Description;
using ApiDescription = System.Web.Http.Description.ApiDescription;

namespace Intel.Alrovel.Server.API.Areas.HelpPage
{
    public static class ApiDescriptionExtensions
    {
        /// <summary>
        /// Generate a URI-friendly ID for the <see cref="ApiDescription"/>. E.g. "Get-Values-id_name" instead of "GetValues/{id}?name={name}"
        /// </summary>
        /// <param name="description"><see cref="ApiDescription"/></param>
        /// <returns></returns>
        public static string GetFriendlyId(this ApiDescription description)
        {
            string path = description.RelativePath;
            // Only the text before the first '?' and the text after it are used. A path without
            // '?' yields a single element, and then no query suffix is added.
            string[] urlParts = path.Split('?');
            string localPath = urlParts[0];
            string queryKeyString = null;
            if (urlParts.Length > 1)
            {
                string query = urlParts[1];
                // ParseQueryString returns only the keys. For "name={name}&x={x}" the keys are
                // "name" and "x", which are joined as "name_x".
                string[] queryKeys = HttpUtility.ParseQueryString(query).AllKeys;
                queryKeyString = string.Join("_", queryKeys);
            }

            StringBuilder friendlyPath = new StringBuilder();
            friendlyPath.AppendFormat("{0}-{1}",
                description.HttpMethod.Method, //GET
                localPath.Replace("/", "-").Replace("{", string.Empty).Replace("}", string.Empty)); //controller/{id} ==>> controller-id
            // Traced example: GET with "Values/{id}?name={name}" becomes "GET-Values-id" and then
            // "GET-Values-id_name".
            if (queryKeyString != null)
            {
                friendlyPath.AppendFormat("_{0}", queryKeyString.Replace('.', '-')); //id_name ==>> controller-id_name
            }
            return friendlyPath.ToString();
        }
    }
}
