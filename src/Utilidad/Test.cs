/*
 * Implements ITest with a fixed greeting, returned unchanged on every read.
 */
namespace Evveto.FrameWork.Utilidad
{
    public class Test : ITest
    {

        public string HelloWorld => "Hola mundo";

    }
}
