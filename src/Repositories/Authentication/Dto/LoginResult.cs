namespace CytaVex.Repositories.Authentication.Dto
{
    // Named by IUserAppService.ResetPasswordByUserId; nothing in this library reads its members.
    public class LoginResult { }
}
