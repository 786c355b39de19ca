/*
 * Checks that the ObneTro script responder raises one event per page action, carrying the values
 * it was called with. A click and a right-click carry the word and its CSS class. Editing or
 * deleting a user addition carries both the term id and the definition id.
 */
using ObneTro;
using Xunit;

namespace Suite.Tests
{
    public class ObneTroTests
    {
        [Fact]
        public void ResponderRaisesWordClicksWithTheWordAndItsClass()
        {
            ObneTroJSResponder responder = new ObneTroJSResponder();
            UserClickedAWordArgs clicked = null;
            UserRightClickedArgs rightClicked = null;
            responder.UserClickedAWord += (s, e) => clicked = e;
            responder.UserRightClicked += (s, e) => rightClicked = e;

            responder.OnUserClickedAWord("chat", "dW");
            responder.OnUserRightClicked("cat", "w");

            Assert.Equal("chat", clicked.Word);
            Assert.Equal("dW", clicked.CssClass);
            Assert.Equal("cat", rightClicked.Word);
            Assert.Equal("w", rightClicked.CssClass);
        }

        [Fact]
        public void ResponderRaisesEditAndDeleteWithBothTermAndDefinitionIds()
        {
            ObneTroJSResponder responder = new ObneTroJSResponder();
            UserAdditionArgs edit = null, delete = null;
            responder.UserClickedEditAddition += (s, e) => edit = e;
            responder.UserClickedDeleteAddition += (s, e) => delete = e;

            // Different ids in each call show that the term id and the definition id arrive in
            // that order, not swapped.
            responder.OnUserClickedEditAddition(7, 2);
            responder.OnUserClickedDeleteAddition(9, 1);

            Assert.Equal(7u, edit.TermID);
            Assert.Equal(2u, edit.DefinitionID);
            Assert.Equal(9u, delete.TermID);
            Assert.Equal(1u, delete.DefinitionID);
        }
    }
}
