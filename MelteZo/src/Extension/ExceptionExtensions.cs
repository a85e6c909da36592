using System.Net.Sockets;
using MelteZo.Model;
using Flurl.Http;

namespace MelteZo.Extension
{
    /// <summary>
    /// Reads what a failed backend call tells: the result the screens act on, the error body, and
    /// whether the bearer token was refused.
    /// </summary>
    public static class ExceptionExtensions
    {
        /// <summary>
        /// The HTTP status decides when the server answered; a timeout or a refused connection means
        /// the server is unreachable, any other missing answer means no connection.
        /// </summary>
        public static CallResult ToCallStatus(this Exception exception)
        {
            if (exception is FlurlHttpTimeoutException)
                return CallResult.ServerUnreachable;

            if (exception is not FlurlHttpException httpException)
                return CallResult.Unknown;

            return httpException.StatusCode switch
            {
                null when httpException.InnerException?.InnerException is SocketException { SocketErrorCode: SocketError.ConnectionRefused }
                    => CallResult.ServerUnreachable,
                null => CallResult.NoConnection,
                400 => CallResult.BadRequest,
                401 => CallResult.Unauthorized,
                403 => CallResult.Forbidden,
                404 => CallResult.NotFound,
                409 => CallResult.Conflict,
                410 => CallResult.Gone,
                502 or 503 or 504 => CallResult.ServerUnreachable,
                _ => CallResult.ServerError
            };
        }

        /// <summary>
        /// The body the server sent with its error, or null when there was no answer.
        /// </summary>
        public static async Task<string?> GetErrorResponse(this Exception exception)
        {
            if (exception is not FlurlHttpException { Call.Response: not null } httpException)
                return null;

            return await httpException.GetResponseStringAsync();
        }

        public static bool IsTokenExpiredExcption(this Exception exception) =>
            exception is FlurlHttpException { StatusCode: 401 };
    }
}
