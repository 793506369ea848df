/*
 * Contract exposing one read-only greeting text, implemented by Test.
 */
namespace Evveto.FrameWork.Utilidad
{
    public interface ITest
    {
        string HelloWorld { get; }
    }
}
