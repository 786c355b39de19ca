/*
 * Handler signature for editing a user addition; it shares UserAdditionArgs (term ID, 1-based
 * definition ID) with the delete handler.
 */
namespace ObneTro
{
    public delegate void UserClickedEditAdditionHandler(object sender, UserAdditionArgs e);
}
