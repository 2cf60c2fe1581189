using System;
using Xunit;

namespace Security.Tests
{
    /// <summary>
    /// Under Mono, System.Web (an HttpContext, HttpUtility's encoder) replaces the configuration of the
    /// AppDomain that uses it, and the tests read App.config: such code runs in an AppDomain of its own.
    /// </summary>
    static class Isolated
    {
        public class Runner : MarshalByRefObject
        {
            public string Run(CrossAppDomainDelegate code)
            {
                try
                {
                    code();
                    return null;
                }
                catch (Exception ex)
                {
                    return ex.ToString();
                }
            }
        }

        public static void Run(CrossAppDomainDelegate code, AppDomainSetup setup = null)
        {
            var domain = AppDomain.CreateDomain("isolated", null, setup ?? AppDomain.CurrentDomain.SetupInformation);
            try
            {
                var runner = (Runner)domain.CreateInstanceAndUnwrap(typeof(Runner).Assembly.FullName, typeof(Runner).FullName);
                var failure = runner.Run(code);
                Assert.True(failure == null, failure);
            }
            finally
            {
                AppDomain.Unload(domain);
            }
        }
    }
}
