/*
 * Holds the old and new password strings sent as the change-password request's data.
 */
namespace DaiLi.Pages
{
    public class ChangePasswordModel
    {
        public string oldpassword { get; set; }
        public string newpassword { get; set; }
    }
}
