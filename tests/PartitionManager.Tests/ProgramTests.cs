/*
 * Starts the program as a separate process through ChildProgram.Start with a command word and, for
 * exit, the answer to give, then checks its exit code and captured output.
 */
using Xunit;

namespace PartitionManager.Tests
{
    [Collection("Program")]
    public class ProgramTests
    {
        [Fact]
        public void J5_HelpFindsTheShippedHelpFileBesideTheProgram()
        {
            string lOutput;
            // The help file must be found; the launch itself is then expected to fail and be
            // reported.
            ChildProgram.Start(out lOutput, "help");
            Assert.DoesNotContain("Help file not found", lOutput);
            // Mono will not launch a document; the method's own catch reports that.
            Assert.Contains("messages: Error launching help file, Win32Exception", lOutput);
        }

        [Fact]
        public void J6_ExitAnsweredYesClosesEverythingAndEndsWithCodeZero()
        {
            string lOutput;
            Assert.Equal(0, ChildProgram.Start(out lOutput, "exit", "Yes"));
            Assert.Contains("exiting settings=Closed server=Closed log=Closed", lOutput);
            Assert.DoesNotContain("returned", lOutput);
        }

        [Fact]
        public void J6_ExitAnsweredNoReturnsWithNothingClosed()
        {
            string lOutput;
            // Answering No gives exit code 3, not the 0 of a real exit, and all three connections
            // stay open.
            Assert.Equal(3, ChildProgram.Start(out lOutput, "exit", "No"));
            Assert.Contains("messages: Are you sure you want to exit?", lOutput);
            Assert.Contains("returned settings=Open server=Open log=Open", lOutput);
        }
    }
}
