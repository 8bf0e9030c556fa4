/*
 * Login request body that carries only a user id.
 */
namespace milaZa.model
{
    public class LoginByTokenRequest
    {
        public int userId { get; set; }
    }
}
