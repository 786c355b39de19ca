namespace ObneTro
{
    using System;

    /// <summary>
    /// Identifies a clicked user addition by one number that counts as either a term ID or a
    /// definition ID, depending on bIsTerm.
    /// </summary>
    public class UserAdditionArgs : EventArgs
    {
        protected uint iCmdInstance;
        protected bool bIsTerm;
        public UserAdditionArgs(uint iCmd, bool bIsTerm)
        {
            this.iCmdInstance = iCmd;
            this.bIsTerm = bIsTerm;
        }

        /// <summary>
        /// Reading the ID of the wrong kind throws rather than returning the number.
        /// </summary>
        public uint TermID
        {
            get
            {
                if(bIsTerm == true)
                {
                    return iCmdInstance;
                }
                else
                {
                    throw new Exception("Div clicked is a definition, not a term");
                }
            }
        }
        public uint DefinitionID
        {
            get
            {
                if (bIsTerm == false)
                {
                    return iCmdInstance;
                }
                else
                {
                    throw new Exception("Div clicked is a term, not a definition");
                }
            }
        }
    }
    /// <summary>
    /// Raised when the user asks to delete one of their own additions.
    /// </summary>
    public delegate void UserClickedDeleteAdditionHandler(object sender, UserAdditionArgs e);
}
