/*
 * Wraps a request and a reason so a Web API action can return an HTTP 403 Forbidden response whose
 * body is the reason; the response is built only when the framework runs the result.
 */
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using System.Web.Http;

namespace BellaTro.Infrastructure.ActionResults
{
    public class ForbiddenActionResult : IHttpActionResult
    {
        private readonly HttpRequestMessage _request;
        private readonly string _reason;

        public ForbiddenActionResult(HttpRequestMessage request, string reason)
        {
            _request = request;
            _reason = reason;
        }

        public Task<HttpResponseMessage> ExecuteAsync(CancellationToken cancellationToken)
        {
            // CreateResponse serializes the reason string through the request's content
            // negotiation.
            var response = _request.CreateResponse(HttpStatusCode.Forbidden, _reason);
            return Task.FromResult(response);
        }
    }
}
