/*
 * Result wrappers that pair a parsed response, or a list of them, with an HTTP status; on failure
 * ResultParser leaves the response null or default and fills httpStatus.
 */
namespace bravaTro
{
    using System.Collections.Generic;
    using System.Net;

    public class HttpStatus
    {
        public HttpStatusCode statusCode { get; set; }
        public string statusDescription { get; set; }
    }

    public class GenericResult<T> : IResult
        where T : IResponse, new()
    {
        public T response;
        public HttpStatus httpStatus { get; set; }
    }

    public class GenericListResult<T> : IResult
        where T : IResponse, new()
    {
        public List<T> response;
        public HttpStatus httpStatus { get; set; }
    }
}
