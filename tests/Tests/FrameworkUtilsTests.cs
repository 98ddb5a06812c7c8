/*
 * GetGenericMethod, asked for Array.Empty with type argument int, returns the closed method
 * returning int[]; for an unknown name it throws exactly Exception, since Assert.Throws rejects
 * subclasses.
 */
using System;
using ALNEVIO.RSProduction.Utils;
using Xunit;

namespace Tests
{
    public class FrameworkUtilsTests
    {
        [Fact]
        public void GetGenericMethodMatchesByNameAndArity()
        {
            var method = typeof(Array).GetGenericMethod("Empty", new[] { typeof(int) }, new Type[0]);
            Assert.Equal(typeof(int[]), method.ReturnType);
            Assert.Throws<Exception>(() => typeof(Array).GetGenericMethod("NoSuchMethod", new[] { typeof(int) }, new Type[0]));
        }
    }
}
