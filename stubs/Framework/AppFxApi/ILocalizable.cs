// Stand-in for the framework's interface of forms that follow the culture.
namespace DVDVideoSoft.AppFxApi
{
    public interface ILocalizable
    {
        void SetCulture(string culture);
    }
}
