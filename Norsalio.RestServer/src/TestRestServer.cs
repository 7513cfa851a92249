/*
 * Concrete RestServer subclass adding nothing; all behaviour is inherited.
 */
namespace Norsalio.RestServer
{
    class TestRestServer : RestServer
    {
        public TestRestServer() : base() { }
    }
}
