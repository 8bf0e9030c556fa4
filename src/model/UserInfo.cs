/*
 * Pairs a numeric user id with a token string.
 */
namespace milaZa.model
{
    public class UserInfo
    {
        public int userId { get; set; }
        public string token { get; set; }
    }
}
