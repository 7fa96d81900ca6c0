namespace CytaVex.Settings
{
    // Named by IUserAppService.ChangeLanguage; nothing in this library reads its members.
    public class ChangeUserLanguageDto { }
}
