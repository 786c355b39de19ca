/*
 * Checks that the conjugation tool's script responder turns a call carrying an infinitive into a
 * UserClickedInfinitive event with that same infinitive.
 */
using ULConjugationTool;
using Xunit;

namespace Suite.Tests
{
    public class ConjugationTests
    {
        [Fact]
        public void ResponderRaisesUserClickedInfinitive()
        {
            var responder = new ULConjugationToolJSResponder();
            UserClickedInfinitiveArgs received = null;
            responder.UserClickedInfinitive += (s, e) => received = e;

            responder.OnUserClickedInfinitive("parler");

            Assert.Equal("parler", received.Infinitive);
        }
    }
}
