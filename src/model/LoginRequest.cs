/*
 * Login request body with the account id and password.
 */
namespace milaZa.model
{
    public class LoginRequest
    {
        public string loginId { get; set; }
        public string loginPassword { get; set; }
    }
}
