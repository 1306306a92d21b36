using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using Xunit;

namespace LMSJoiner.Tests;

// Runs the stand-in of the LMS (stubs/LmsStandIn) and `mono LMSJoiner.exe` as users do, with the
// answers written to the program's standard input, in a fresh working folder.
public class JoinTests : IDisposable
{
    static readonly string Root = FindRoot();
    /// <summary>
    /// The joiner runs with this folder as its working directory, so credentials.txt is read,
    /// written and deleted here.
    /// </summary>
    readonly string folder = Directory.CreateTempSubdirectory().FullName;
    readonly List<string> standInLines = new List<string>();
    readonly List<string> output = new List<string>();
    Process? standIn;
    Process? joiner;

    [Fact]
    public void TypedLoginIsRememberedAndJoinsTheClassroomOnceTheLessonStarts()
    {
        // The lesson starts at the next minute, so the first view of the course page shows
        // "Başlamadı". For example, at 10:15:30 this is "10:16".
        string next = MinuteWithTimeLeft().AddMinutes(1).ToString("HH:mm");
        Start(next, "classroom", "12345", "secret", "y", "1", "2", next);

        Assert.True(WaitFor("joined 7F9DBB2FCD9553815B31D6AF5AA0B97F"));
        int accepted = standInLines.IndexOf("login accepted 12345");
        int waiting = standInLines.IndexOf("viewed 7F9DBB2FCD9553815B31D6AF5AA0B97F Başlamadı");
        // If the login line is missing its index is -1, and the check fails. If the waiting line
        // is missing the range is empty, so the check also fails. Otherwise it proves that the
        // login came before the waiting view.
        Assert.InRange(accepted, 0, waiting - 1);
        Assert.InRange(waiting, 0, standInLines.IndexOf("joined 7F9DBB2FCD9553815B31D6AF5AA0B97F") - 1);
        Assert.Equal(new[] { "12345", "secret" }, File.ReadAllLines(Path.Combine(folder, "credentials.txt")));
    }

    [Fact]
    public void SavedLoginStaysAfterEachInputMistakeAndOpensTheOtherMeetingThatStartedAMinuteAgo()
    {
        File.WriteAllText(Path.Combine(folder, "credentials.txt"), "12345\nsecret");
        string before = DateTime.Now.AddMinutes(-1).ToString("HH:mm");
        // The answers mix rejected values with accepted ones. The assertions below check that each
        // rejection message was printed and that the run still reached the meeting.
        Start(before, "meeting", "y", "n", "x", "5", "3", "9", "2", "9:30", before);

        Assert.True(WaitFor("meeting opened DD551BF8B991EE22D315CBB49661F3C7"));
        Assert.Contains("login accepted 12345", standInLines);
        string typed = string.Join("\n", output);
        Assert.Contains("Please enter a valid number.", typed);
        Assert.Contains("Please enter a number between 1 and 4.", typed);
        Assert.Contains("You have entered an incorrect input. Please enter a number between 1 and 5.", typed);
        Assert.Contains("Please enter the time format correctly.", typed);
        Assert.True(File.Exists(Path.Combine(folder, "credentials.txt")));
    }

    [Fact]
    public void DeclinedRememberDeletesTheSavedLoginAndAWrongPasswordIsRefused()
    {
        File.WriteAllText(Path.Combine(folder, "credentials.txt"), "12345\nsecret");
        string now = MinuteWithTimeLeft().ToString("HH:mm");
        Start(now, "classroom", "n", "12345", "wrong", "n", "1", "2", now);

        Assert.True(WaitFor("login refused 12345"));
        Assert.False(File.Exists(Path.Combine(folder, "credentials.txt")));
        Assert.DoesNotContain("login accepted 12345", standInLines);
    }

    void Start(string lessonTime, string meeting, params string[] answers)
    {
        TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        int port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        standIn = Run("dotnet", Root + "/stubs/LmsStandIn/bin/Debug/net10.0/LmsStandIn.dll 12345 secret " + lessonTime + " " + meeting + " " + port, standInLines);
        // The program's first page fails to load if the stand-in isn't listening yet.
        Assert.True(WaitFor("listening on " + port));
        joiner = Run("mono", Root + "/src/bin/Debug/net48/LMSJoiner.exe", output);
        // The newline after the last answer ends the final line, so the last prompt gets its input
        // too.
        joiner.StandardInput.Write(string.Join("\n", answers) + "\n");
        joiner.StandardInput.Flush();

        Process Run(string file, string arguments, List<string> lines)
        {
            ProcessStartInfo start = new ProcessStartInfo(file, arguments) { WorkingDirectory = folder, RedirectStandardInput = true, RedirectStandardOutput = true };
            start.Environment["CHROMEDRIVER_PATH"] = "/usr/bin";
            start.Environment["CHROME_ARGS"] = "--no-sandbox;--host-resolver-rules=MAP *.example 127.0.0.1:" + port + ";--ignore-certificate-errors";
            Process process = Process.Start(start)!;
            // Output events arrive on other threads, so the list is locked here and in WaitFor. A
            // null Data value marks the end of the stream and is skipped.
            process.OutputDataReceived += (sender, line) => { lock (lines) { if (line.Data != null) lines.Add(line.Data); } };
            process.BeginOutputReadLine();
            return process;
        }
    }

    bool WaitFor(string line)
    {
        Stopwatch waited = Stopwatch.StartNew();
        // Gives up after 120 seconds and returns false, so the caller's Assert.True fails instead
        // of hanging.
        while (waited.Elapsed < TimeSpan.FromSeconds(120))
        {
            lock (standInLines)
            {
                if (standInLines.Contains(line))
                {
                    return true;
                }
            }
            Thread.Sleep(500);
        }
        return false;
    }

    // Waits until at least 20 s of the current minute are left, so that the minute can't pass
    // before the program's first look at the course page.
    static DateTime MinuteWithTimeLeft()
    {
        while (DateTime.Now.Second > 40)
        {
            Thread.Sleep(1000);
        }
        return DateTime.Now;
    }

    static string FindRoot()
    {
        string folder = AppContext.BaseDirectory;
        // Walks up from the test binaries' folder until the folder holding src/LMSJoiner.csproj is
        // found.
        while (!File.Exists(Path.Combine(folder, "src", "LMSJoiner.csproj")))
        {
            folder = Path.GetDirectoryName(folder)!;
        }
        return folder;
    }

    // The program leaves Chrome and chromedriver open by design, so its whole process tree ends here.
    public void Dispose()
    {
        joiner?.Kill(true);
        standIn?.Kill(true);
        Directory.Delete(folder, true);
    }
}
