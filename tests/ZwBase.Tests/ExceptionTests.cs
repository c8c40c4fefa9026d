/*
 * Checks that InvalidArgException and InputStreamException are caught as ZwException and keep the
 * class, function and description they were built with.
 */
using Xunit;
using ZwBase;

namespace ZwBase.Tests
{
    public class ExceptionTests
    {
        [Fact]
        public void InvalidArgThrownAsByPackLogicIsCaughtAsZwExceptionWithItsParts()
        {
            ZwException caught = null;
            try
            {
                throw new InvalidArgException("EvviBex.PackLogic", "BuildDirectoryRoot", "packer");
            }
            catch (ZwException ex)
            {
                caught = ex;
            }
            Assert.Equal("EvviBex.PackLogic", caught.Class);
            Assert.Equal("BuildDirectoryRoot", caught.Function);
            // The invalid-argument type puts "Invalid args : " before the given text and is fatal.
            Assert.Equal("Invalid args : packer", caught.Description);
            Assert.Equal(FaultLevel.fatal, caught.Level);
            Assert.Contains("Invalid args : packer", caught.Message);
        }

        [Fact]
        public void LogicalFamilyKeepsItsDescriptionUnchanged()
        {
            ZwException ex = new InputStreamException("EvviBex.DistributLogic", "GetSourceFileLocation", "lost of decompress temp path");
            Assert.IsAssignableFrom<LogicalException>(ex);
            // Unlike the invalid-argument type, this one stores the text as given.
            Assert.Equal("lost of decompress temp path", ex.Description);
        }
    }
}
