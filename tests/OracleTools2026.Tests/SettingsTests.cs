/*
 * Tests for the two saved-connection stores over in-memory settings. They cover save, find,
 * replace by alias and remove, and check that secrets never appear as plain text in the stored
 * setting value.
 */
using OracleTools2026.Models;
using OracleTools2026.Settings;

namespace OracleTools2026.Tests;

public class SettingsTests
{
    [Fact]
    public void SavedConnectionStore_saves_finds_replaces_and_removes()
    {
        var settings = new MemorySettings();
        var store = new SavedConnectionStore(settings);
        store.Save(new SavedConnection("prod", "SYS AS SYSDBA", "segredo", "PROD"));
        store.Save(new SavedConnection("dev", "SCOTT", " ", "dev:1521/DEV"));

        var stored = settings.GetValue(SettingNames.SavedOracleConnections);
        // Neither the password nor the user name appears as plain text in the stored setting.
        Assert.DoesNotContain("segredo", stored);
        Assert.DoesNotContain("SCOTT", stored);

        // GetAll lists the most recent save first: dev was saved after prod.
        Assert.Equal(["dev", "prod"], store.GetAll().Select(c => c.Alias));
        // The lookup matches user and data source without case, since "sys as sysdba" and "prod"
        // find the entry stored upper-case.
        Assert.Equal("segredo", store.FindByUserAndDataSource("sys as sysdba", "prod")!.Password);
        // A whitespace-only password comes back as an empty one.
        Assert.Equal("", store.FindByUserAndDataSource("SCOTT", "dev:1521/DEV")!.Password);
        // Both user and data source must match; the user alone is not enough.
        Assert.Null(store.FindByUserAndDataSource("SCOTT", "PROD"));

        // Saving an existing alias replaces that entry and moves it to the front.
        store.Save(new SavedConnection("prod", "SYSTEM", "", "PROD"));
        Assert.Equal(["prod", "dev"], store.GetAll().Select(c => c.Alias));
        Assert.Equal("SYSTEM", store.GetAll()[0].User);

        store.Remove("dev");
        Assert.Equal(["prod"], store.GetAll().Select(c => c.Alias));
    }

    [Fact]
    public void SavedDirectoryConnectionStore_keeps_the_password_only_when_given()
    {
        var settings = new MemorySettings();
        var store = new SavedDirectoryConnectionStore(settings);
        var withPassword = new DirectoryConnection("corp.local", "636", @"CORP\ana", "s3nha");
        store.Save(new SavedDirectoryConnection("corp", withPassword));
        store.Save(new SavedDirectoryConnection("windows", new DirectoryConnection("", "", "", "")));

        Assert.DoesNotContain("s3nha", settings.GetValue(SettingNames.SavedDirectoryConnections));
        // Find ignores case in the user and ignores the password it is given. It returns the
        // stored connection, password included.
        Assert.Equal(withPassword, store.Find(withPassword with { User = @"corp\ANA", Password = "" })!.Connection);
        // windows was saved after corp, so it is listed first.
        Assert.Equal(["windows", "corp"], store.GetAll().Select(c => c.Alias));

        // Saving the alias again without a password clears the stored one.
        store.Save(new SavedDirectoryConnection("corp", withPassword with { Password = "" }));
        Assert.False(store.GetAll().Single(c => c.Alias == "corp").HasPassword);

        store.Remove("windows");
        Assert.Equal(["corp"], store.GetAll().Select(c => c.Alias));
    }
}
