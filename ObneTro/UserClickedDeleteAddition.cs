namespace ObneTro
{
    using System;

    /// <summary>
    /// Identifies a clicked user addition by its term ID and its 1-based definition ID.
    /// </summary>
    public class UserAdditionArgs : EventArgs
    {
        protected uint iTermID;
        protected uint iDefinitionID;
        public UserAdditionArgs(uint iTermID, uint iDefinitionID)
        {
            this.iTermID = iTermID;
            this.iDefinitionID = iDefinitionID;
        }

        public uint TermID
        {
            get
            {
                return iTermID;
            }
        }
        public uint DefinitionID
        {
            get
            {
                return iDefinitionID;
            }
        }
    }
    /// <summary>
    /// Raised when the user asks to delete one of their own additions.
    /// </summary>
    public delegate void UserClickedDeleteAdditionHandler(object sender, UserAdditionArgs e);
}
