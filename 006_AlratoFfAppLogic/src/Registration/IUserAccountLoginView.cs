/*
 * Login view contract: read-write Email and Password strings and a Step2 flag.
 */
namespace Alrato.Ff.App.Logic.Registration
{
    public interface IUserAccountLoginView : IControlView
    {
        string Email { get; set; }
        string Password { get; set; }
        bool Step2 { get; set; }
    }
}
