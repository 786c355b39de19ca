/*
 * An empty JSResponder subclass, marked ComVisible so COM clients can reach it.
 */
using raltetia.Tools;
using raltetia;

namespace MelleTra
{
    [System.Runtime.InteropServices.ComVisible(true)]
    public class MelleTraJSResponder : JSResponder
    {
    }
}
