using System.Linq;
using App.Pipe.Protocol;
using Xunit;

namespace App.Tests
{
    /// <summary>
    /// The pipe jobs that need no cloud, through a started service.
    /// </summary>
    public class PipeTests
    {
        [Fact]
        public void NoneAccountHashDataIsStableForTheInstallation()
        {
            using var service = new ServiceHost();
            var first = service.Call(TargetFunction.GetNoneAccountHashData, new PipeRequest { Length = 16 });
            var second = service.Call(TargetFunction.GetNoneAccountHashData, new PipeRequest { Length = 16 });

            Assert.True(first.Ok);
            Assert.Equal(16, first.Data.Length);
            Assert.Equal(first.Data, second.Data);
        }
    }
}
