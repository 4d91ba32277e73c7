/*
 * Counts the rows of a queryable with Entity Framework's async count and writes that total to the
 * response as a totalRecords header, so a client can work out paging.
 */
namespace MenuOnlineFendanix.Utilities
{
    using Microsoft.AspNetCore.Http;
    using Microsoft.EntityFrameworkCore;
    using System;
    using System.Linq;
    using System.Threading.Tasks;

    public static class HttpContextExtensions
    {
        public async static Task InsertParametersPaginationHeader_old<T>(this HttpContext httpContext,
            IQueryable<T> queryable)
        {
            if (httpContext is null)
            {
                throw new ArgumentNullException(nameof(httpContext));
            }

            // The count is held as a double, so the header holds that double's text, such as 42.
            double count = await queryable.CountAsync();
            httpContext.Response.Headers.Append("totalRecords", count.ToString());
        }
    }
} 
