/*
 * Checks that the JavaScript responder turns page callbacks into .NET events: a word click raises
 * UserClickedAWord carrying the word and CSS class, and a checkbox change raises
 * SearchPrefsCheckboxChanged.
 */
using ULWordHuntTool;
using Xunit;

namespace Suite.Tests
{
    public class WordHuntTests
    {
        [Fact]
        public void ResponderPassesWordClicksAndOptionChangesToThePage()
        {
            ULWordHuntToolJSResponder responder = new ULWordHuntToolJSResponder();
            UserClickedAWordArgs clicked = null;
            int optionChanges = 0;
            responder.UserClickedAWord += (s, e) => clicked = e;
            responder.SearchPrefsCheckboxChanged += (s, e) => optionChanges++;

            // Handlers must be attached before these calls, or clicked stays null and the
            // assertions below fail.
            responder.OnUserClickedAWord("chat", "dW");
            responder.OnCheckboxChanged();

            Assert.Equal("chat", clicked.Word);
            Assert.Equal("dW", clicked.CssClass);
            Assert.Equal(1, optionChanges);
        }
    }
}
