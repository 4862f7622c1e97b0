/*
 * Checks that DdlOutputService writes each DDL result and each user script to its own file in a
 * temporary folder, and that Combine joins the texts. The folder is deleted even when an assert
 * fails.
 */
using OracleTools2026.Models;
using OracleTools2026.Services;

namespace OracleTools2026.Tests;

public class ServiceTests
{
    [Fact]
    public async Task DdlOutputService_writes_one_file_per_result()
    {
        var folder = Directory.CreateTempSubdirectory("ddl-").FullName;
        try
        {
            var output = new DdlOutputService();
            DdlExtractionResult[] ddl = [new("HR.EMP_V", "VIEW", "CREATE VIEW", null), new("HR.PKG", "PACKAGE BODY", "CREATE PACKAGE", null)];
            await output.SaveToFolderAsync(folder, ddl);
            // The file name is the object name plus an extension chosen by type: .vw for VIEW and
            // .pkb for PACKAGE BODY.
            Assert.Equal("CREATE VIEW", File.ReadAllText(Path.Combine(folder, "HR.EMP_V.vw")));
            Assert.Equal("CREATE PACKAGE", File.ReadAllText(Path.Combine(folder, "HR.PKG.pkb")));

            UserScriptResult[] scripts = [new(" scott ", "CREATE USER SCOTT"), new("hr", "CREATE USER HR")];
            await output.SaveUserScriptsAsync(folder, scripts);
            // User scripts go to a USUARIOS subfolder, in a file named after the trimmed,
            // upper-cased user.
            Assert.Equal("CREATE USER SCOTT", File.ReadAllText(Path.Combine(folder, "USUARIOS", "SCOTT.sql")));
            Assert.True(File.Exists(Path.Combine(folder, "USUARIOS", "HR.sql")));

            var blank = Environment.NewLine + Environment.NewLine;
            // Combine puts one empty line between consecutive texts.
            Assert.Equal("CREATE VIEW" + blank + "CREATE PACKAGE", DdlOutputService.Combine(ddl));
            Assert.Equal("CREATE USER SCOTT" + blank + "CREATE USER HR", DdlOutputService.Combine(scripts));
        }
        finally
        {
            Directory.Delete(folder, recursive: true);
        }
    }
}
