using System;
using Xunit;

namespace BackEnd.Tests
{
    public class VelmeFenTests
    {
        [Fact]
        public void EmptyLoginThrowsTheResourceText()
        {
            Exception e = Assert.Throws<Exception>(() => new VelmeFen.AdministratorService().login(" ", "secret"));
            Assert.Equal("Login is empty.", e.Message);
        }
    }
}
