namespace ObneTro
{
    using System;

    /// <summary>
    /// Carries the numeric command instance of a right click.
    /// </summary>
    public class UserRightClickedArgs : EventArgs
    {
        protected uint iCmdInstance;
        public UserRightClickedArgs(uint iCmd)
        {
            this.iCmdInstance = iCmd;
        }
        public uint CmdInstance
        {
            get { return iCmdInstance; }
        }
    }
    public delegate void UserRightClickedHandler(object sender, UserRightClickedArgs e);
}
