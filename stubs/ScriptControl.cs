// Stand-in for the Windows script control (the COM component MSScriptControl.ScriptControl),
// which Mono does not have. Eval hands the expression to the Jint JavaScript engine.
using Jint;

namespace MSScriptControl
{
    public class ScriptControl
    {
        public string Language { get; set; }

        public object Eval(string expression)
        {
            return new Engine().Evaluate(expression).ToObject();
        }
    }
}
