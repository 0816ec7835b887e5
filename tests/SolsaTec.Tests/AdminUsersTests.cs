using System.Net.Http.Json;
using System.Text.Json.Nodes;
using AngleSharp.Dom;
using Bunit;
using Microsoft.Extensions.DependencyInjection;
using SolsaTec.Client;
using SolsaTec.StandIn;

namespace SolsaTec.Tests;

/// <summary>Administration and user management, worked as the user does.</summary>
public abstract class AdminTest((string, string)[] settings) : PageTest(settings)
{
    /// <summary>
    /// The longest any retried step waits; a step still failing after 15 seconds fails the test
    /// with its last error.
    /// </summary>
    protected static readonly TimeSpan Wait = TimeSpan.FromSeconds(15);

    /// <summary>
    /// Blocks until the text is in the markup, so the page's data has loaded before a test starts
    /// acting on it.
    /// </summary>
    protected IRenderedComponent<App> OpenAndWait(string path, string text)
    {
        var app = Open(path);
        app.WaitForAssertion(() => Assert.Contains(text, app.Markup), Wait);
        return app;
    }

    /// <summary>
    /// Takes the last button whose trimmed text matches exactly, so when a page and a dialog show
    /// the same label, the later one in document order wins. Scope is a CSS prefix: ".k-grid-pager"
    /// gives ".k-grid-pager button", the pager's page numbers. With no match Last throws, and the
    /// callers' retries absorb that.
    /// </summary>
    protected static IElement Button(IRenderedComponent<App> app, string text, string scope = "") =>
        app.FindAll(scope + " button").Last(b => b.TextContent.Trim() == text);

    /// <summary>
    /// The first body row containing the text anywhere, so the text must pick out one row on the
    /// current page; it throws when no row matches.
    /// </summary>
    protected static IElement Row(IRenderedComponent<App> app, string text) => app.FindAll("tbody tr").First(r => r.TextContent.Contains(text));

    /// <summary>
    /// The option is chosen by its shown text, and the change event carries its value attribute.
    /// The whole step is retried until both the select and the option exist.
    /// </summary>
    protected static void Select(IRenderedComponent<App> app, string selector, int index, string text) => app.WaitForAssertion(() =>
    {
        // A negative index takes the last match, e.g. -1 with "thead select" gives the rightmost
        // header filter.
        var select = app.FindAll(selector)[index < 0 ? ^1 : index];
        select.Change(select.QuerySelectorAll("option").First(o => o.TextContent.Trim() == text).GetAttribute("value"));
    }, Wait);

    /// <summary>Finds and clicks in one go on the renderer's thread, so no render comes between (retried until found).</summary>
    protected static void Click(IRenderedComponent<App> app, Func<IElement> find) =>
        app.WaitForAssertion(() => app.InvokeAsync(() => find().Click()).GetAwaiter().GetResult(), Wait);

    /// <summary>
    /// Reads the live array from the server's Store. A name with no data yet is created empty, so
    /// counts start at zero instead of throwing.
    /// </summary>
    protected JsonArray Data(string name) => Server.Services.GetRequiredService<Store>().Array(name);
}

public class WholesalerUserManagementTests() : AdminTest([])
{
    /// <summary>
    /// Ten rows per page of the fifteen users in the data; the add test below expects 16 after one
    /// add.
    /// </summary>
    private IRenderedComponent<App> Users() => OpenAndWait("/users/user-management", "1 - 10 of 15 items");

    /// <summary>
    /// Every row action goes through the three-dots menu and a Yes confirmation. Each click is
    /// retried because the menu and the dialog only render after the click before them.
    /// </summary>
    private void Menu(IRenderedComponent<App> app, string row, string item)
    {
        Click(app, () => Row(app, row).QuerySelector(".threedots")!);
        Click(app, () => app.FindAll(".dotsData .row").First(r => r.TextContent.Contains(item)));
        Click(app, () => Button(app, "Yes"));
    }

    [Fact]
    public void Lists_filters_by_role_sorts_pages_and_shows_associates()
    {
        var app = Users();
        // The role filter is the last header select.
        Select(app, "thead select", -1, "Office Admin");
        // The names are sorted before comparing, so the check does not depend on the grid's order.
        app.WaitForAssertion(() => Assert.Equal(["Priya", "Sofia"], app.FindAll("tbody tr td:nth-child(2)").Select(c => c.TextContent).Order()), Wait);
        // Back to all rows, so the later row lookups can see users of every role.
        Select(app, "thead select", -1, "(All)");
        Click(app, () => Row(app, "Lena").QuerySelector(".k-hierarchy-cell a")!);
        app.WaitForAssertion(() => Assert.Contains("Nora Quinn", app.FindAll("tbody tr").First(r => r.TextContent.Contains("Associates")).TextContent), Wait);
        // A click on the First Name header sorts by that column, which puts the alphabetically
        // first name on top.
        Click(app, () => app.FindAll("th").First(h => h.TextContent.Contains("First Name")));
        app.WaitForAssertion(() => Assert.Equal("Bianca", app.Find("tbody tr td:nth-child(2)").TextContent), Wait);
        Click(app, () => Button(app, "2", ".k-grid-pager"));
        app.WaitForAssertion(() => Assert.Contains("11 - 15 of 15", app.Markup), Wait);
        // an invitation cell belongs to its own row after paging: Samuel, never invited, sits where Dana (done) was on page 1
        app.WaitForAssertion(() => Assert.DoesNotContain("Agreed Term", Row(app, "Samuel").TextContent), Wait);
    }

    [Fact]
    public void Adds_a_user_only_with_an_email()
    {
        var app = Users();
        Click(app, () => Button(app, "Add User"));
        app.WaitForAssertion(() => app.Find("#firstNameTextBox").Input("Kira"), Wait);
        app.Find("#lastNameTextBox").Input("Vance");
        // The first submit has no email and must be refused by the form's own check; only the
        // second submit adds the user.
        app.Find(".k-window form").Submit();
        app.WaitForAssertion(() => Assert.Contains("Email address required", app.Markup), Wait);
        app.Find("#primaryEmailTextBox").Input("kira.vance@lansator.example");
        app.Find(".k-window form").Submit();
        // The count rising from 15 to 16 shows the grid reloaded after the add; the store check
        // then confirms the email reached the server.
        app.WaitForAssertion(() => Assert.Contains("1 - 10 of 16 items", app.Markup), Wait);
        Assert.Contains(Data("wholesalerUsers"), u => Store.Text(u, "primaryEmail") == "kira.vance@lansator.example");
    }

    [Fact]
    public void Edits_invites_reinvites_and_adds_an_associate()
    {
        var app = Users();
        // In the grid's default order, the row to edit is on page 2.
        Click(app, () => Button(app, "2", ".k-grid-pager"));
        Click(app, () => Row(app, "Bianca").QuerySelector(".threedots")!);
        Click(app, () => app.FindAll(".dotsData .row").First(r => r.TextContent.Contains("Edit")));
        // The first select in the edit window is the role.
        Select(app, ".k-window select", 0, "Office Admin");
        Click(app, () => Button(app, "Update"));
        app.WaitForAssertion(() => Assert.Contains("Office Admin", Row(app, "Bianca").TextContent), Wait);

        Click(app, () => Button(app, "1", ".k-grid-pager"));
        Menu(app, "Victor", "Invite");
        // Inviting a contact that has no user makes the server give it a userId, which is what
        // this waits for.
        app.WaitForAssertion(() => Assert.NotNull(Store.Text(Data("wholesalerUsers").First(u => Store.Text(u, "firstName") == "Victor"), "userId")), Wait);
        Menu(app, "Ethan", "Reinvite");
        // The current invite plus its history must count two: the one sent now and the earlier one
        // that the reinvite moved into history.
        app.WaitForAssertion(() => Assert.Equal(2, (Data("wholesalerUsers").First(u => Store.Text(u, "firstName") == "Ethan")["invite"]!["history"] as JsonArray)!.Count + 1), Wait);

        Click(app, () => Row(app, "Lena").QuerySelector(".threedots")!);
        Click(app, () => app.FindAll(".dotsData .row").First(r => r.TextContent.Contains("Add Associate")));
        var inputs = app.FindAll(".k-window input");
        // The window's first three inputs are first name, last name and email, in that order.
        inputs[0].Input("Paul"); inputs[1].Input("Ng"); inputs[2].Input("paul.ng@lansator.example");
        // Last() picks the associate form when more than one window form is rendered.
        app.FindAll(".k-window form").Last().Submit();
        // The agent's associateUsers maps each associate's userId to the associate's full name, so
        // the new name shows in its JSON.
        app.WaitForAssertion(() => Assert.Contains("Paul Ng", Data("wholesalerUsers").First(u => Store.Text(u, "firstName") == "Lena")["associateUsers"]!.ToJsonString()), Wait);
    }

    [Fact]
    public void Removes_after_the_confirm_dialog_by_user_id()
    {
        var app = Users();
        // Taken before the removal, because afterwards the user is no longer in the array.
        var owen = Data("wholesalerUsers").First(u => Store.Text(u, "firstName") == "Owen");
        Menu(app, "Owen", "Remove");
        app.WaitForAssertion(() => Assert.DoesNotContain(app.FindAll("tbody tr"), r => r.TextContent.Contains("Owen")), Wait);
        // audited, and notifications switched off, for the removed user's id (not the contact id)
        app.WaitForAssertion(() => Assert.Equal(Store.Text(owen, "userId").ToLower(), Store.Text(Data("auditLog").LastOrDefault(), "PrimaryKey")), Wait);
        // Both checks compare lower-cased ids, the form in which the audit entry and the
        // notification call carry the removed user's id.
        app.WaitForAssertion(() => Assert.Equal(Store.Text(owen, "userId").ToLower(), Data("notificationsDisabled").LastOrDefault()?.ToString()), Wait);
    }
}

public class AdministrationTests() : AdminTest([])
{
    [Fact]
    public void Excluding_a_user_from_a_role_permission_is_saved()
    {
        var app = OpenAndWait("/admin/roles-and-permissions", "Marketing Materials");
        Click(app, () => Row(app, "Marketing Materials").QuerySelectorAll("button").First(b => b.TextContent.Trim() == "View/Edit")); // Agent role
        app.WaitForAssertion(() => app.Find(".rp-dialog-user-search input").Input("L"), Wait);
        // Ticking the found user's checkbox and then moving right puts that user among the
        // excluded ones.
        app.WaitForAssertion(() => Row(app, "Lena").QuerySelector("input")!.Change(true), Wait);
        Click(app, () => app.Find(".move-right"));
        app.Find(".rp-dialog-user-search input").Input("Le"); // a new search after the move keeps Lena excluded
        // The second user list holds the excluded users and the first holds those still included.
        app.WaitForAssertion(() => Assert.Contains("Lena", app.FindAll(".rp-dialog-user-content")[1].TextContent), Wait);
        Assert.DoesNotContain("Lena", app.FindAll(".rp-dialog-user-content")[0].TextContent);
        Click(app, () => Button(app, "Save & Close"));
        // Read straight from the store's rolesAndPermissions object rather than the page, so it
        // proves the save reached the server.
        app.WaitForAssertion(() => Assert.Equal(2, Server.Services.GetRequiredService<Store>()["rolesAndPermissions"]!["exclusions"]!.AsArray()
            .Count(e => (int)e!["permissionId"]! == 501 && (int)e["roleId"]! == 1)), Wait);
    }

    [Fact]
    public async Task Site_settings_save_and_a_note_setting_needs_an_email()
    {
        var app = OpenAndWait("/admin/site-settings", "Contract Status Updates Report");
        // The switch is the input in the grid item that follows the Important Updates label. No
        // save button is pressed, so the change alone must reach the server.
        app.FindAll(".mud-grid-item").First(i => i.TextContent.Trim() == "Important Updates").NextElementSibling!.QuerySelector("input")!.Change(false);
        // Checked through the server's ClientConfiguration rather than the page: no setting of the
        // ImportantUpdates type may still be enabled.
        app.WaitForAssertion(async () => Assert.DoesNotContain((await Http().GetFromJsonAsync<JsonObject>("ClientConfiguration"))!["settings"]!.AsArray(),
            s => (int)s!["type"]! == (int)SolsaTec.Data.ClientSettingType.ImportantUpdates && (bool)s["enabled"]!), Wait);
        // Called directly, not through the page: enabling notes with an empty notification email
        // must be refused with 400.
        var refused = await Http().PutAsJsonAsync("ClientConfiguration/LifeCaseNote", new { isReportEnabled = true, isNoteEnabled = true, caseNoteNotificationEmail = "" });
        Assert.Equal(System.Net.HttpStatusCode.BadRequest, refused.StatusCode);
    }

    [Fact]
    public void Publishes_materials_and_feature_notices_but_not_empty_ones()
    {
        var app = OpenAndWait("/admin/publish-notifications", "New Features");
        Click(app, () => app.FindAll("button").First(b => b.TextContent.Trim() == "Send"));
        // Send on the materials section publishes one notice into a list that was empty.
        app.WaitForAssertion(() => Assert.Single(Data("publishedNotices")), Wait);
        // The feature form, submitted empty, must show its required message and publish nothing.
        app.Find("form").Submit();
        app.WaitForAssertion(() => Assert.Contains("Feature/Enhancement description is required.", app.Markup), Wait);
        app.FindAll("textarea")[0].Input("Site settings for admins.");
        app.FindAll("textarea")[1].Input("New site settings page.");
        app.Find("form").Submit();
        // A second notice appears only after both descriptions are filled.
        app.WaitForAssertion(() => Assert.Equal(2, Data("publishedNotices").Count), Wait);
    }

    [Fact]
    public void Carriers_are_added_but_not_without_a_name_and_deleted()
    {
        var app = OpenAndWait("/admin/commission-carriers-administration", "Lumen Life");
        // Last in document order picks the deepest of nested divs whose text starts with Add
        // Carrier, because an enclosing div comes before its children and its text can start the
        // same way.
        Click(app, () => app.FindAll("div").Last(d => d.TextContent.Trim().StartsWith("Add Carrier")));
        // The first submit has no name and must be refused.
        app.WaitForAssertion(() => app.Find(".k-window form").Submit(), Wait);
        app.WaitForAssertion(() => Assert.Contains("Carrier name is required.", app.Markup), Wait);
        app.WaitForAssertion(() => app.Find(".k-window input").Input("Zenith Life"), Wait);
        app.WaitForAssertion(() => app.Find(".k-window form").Submit(), Wait);
        app.WaitForAssertion(() => Assert.Contains(Data("commissionCarriers"), c => Store.Text(c, "name") == "Zenith Life"), Wait);
        // The delete icon is an svg, and its parent element takes the click; the Delete button
        // then confirms.
        Click(app, () => app.FindAll(".carrierTile").First(t => t.TextContent.Contains("Lumen Life")).QuerySelector("svg")!.ParentElement!);
        Click(app, () => Button(app, "Delete"));
        app.WaitForAssertion(() => Assert.DoesNotContain(Data("commissionCarriers"), c => Store.Text(c, "name") == "Lumen Life"), Wait);
    }
}

/// <summary>
/// The same page with the Tenant setting changed; its users are checked in the garvolinUsers data,
/// not wholesalerUsers.
/// </summary>
public class GarvolinUserManagementTests() : AdminTest([("Tenant", "garvolin")])
{
    [Fact]
    public void Adds_edits_and_resets_the_mfa_of_users()
    {
        var app = OpenAndWait("/users/user-management", "Julian");
        Click(app, () => Button(app, "Add User"));
        app.WaitForAssertion(() => app.Find("#firstNameTextBox").Input("Iris"), Wait);
        app.WaitForAssertion(() => app.Find("#lastNameTextBox").Input("Park"), Wait);
        app.WaitForAssertion(() => app.Find("#emailTextBox").Input("iris.park@garvolin.example"), Wait);
        Select(app, "#addUserRoleDropDown", 0, "IAS Advisor");
        // This text box is waited for separately, because it only has to be there once the role
        // above has been chosen.
        app.WaitForAssertion(() => app.Find("#SCHWABTextBox").Input("ipark.schwab"), Wait);
        app.WaitForAssertion(() => app.Find("#userModalEditForm").Submit(), Wait);
        app.WaitForAssertion(() => Assert.Contains("IAS Advisor", Row(app, "Iris").TextContent), Wait);

        Click(app, () => Row(app, "Amara").QuerySelectorAll("button").First(b => b.TextContent.Contains("Edit")));
        // The textarea takes a comma-separated list; the store keeps it, so AN3 shows in the
        // user's JSON.
        app.WaitForAssertion(() => app.Find(".k-window textarea").Input("AN2,AN3"), Wait);
        app.WaitForAssertion(() => app.FindAll("#userModalEditForm").Last().Submit(), Wait);
        app.WaitForAssertion(() => Assert.Contains("AN3", Data("garvolinUsers").First(u => Store.Text(u, "firstName") == "Amara").ToJsonString()), Wait);
        app.WaitForAssertion(() => Assert.Empty(app.FindAll(".k-window")), Wait); // the saved user's window closes before the next opens

        Click(app, () => Row(app, "Julian").QuerySelectorAll("button").First(b => b.TextContent.Contains("Edit")));
        Click(app, () => Button(app, "Reset MFA"));
        // The confirmation's button may read OK or Yes; the last such button is the dialog's.
        Click(app, () => app.FindAll("button").Last(b => b.TextContent.Trim() is "OK" or "Yes"));
        // Store.Text gives a JSON boolean as its text, so false compares equal to "false".
        app.WaitForAssertion(() => Assert.Equal("false", Store.Text(Data("garvolinUsers").First(u => Store.Text(u, "firstName") == "Julian"), "twoFactorEnabled")), Wait);
    }
}

public class InternalAdministrationTests() : AdminTest([("Tenant", "internal")])
{
    [Fact]
    public void Global_users_filter_show_details_and_export()
    {
        var app = OpenAndWait("/users/user-management", "Internal-User-export");
        // The second header select filters by site, giving 3 rows; the third then narrows them by
        // a yes/no column to 2.
        Select(app, "thead select", 1, "SolsaTec Demo");
        app.WaitForAssertion(() => Assert.Equal(3, app.FindAll("tbody tr").Count), Wait);
        Select(app, "thead select", 2, "No");
        app.WaitForAssertion(() => Assert.Equal(2, app.FindAll("tbody tr").Count), Wait);
        // The clickable span in a row is found by its pointer cursor style; clicking it opens the
        // details, which include the ContactId.
        Click(app, () => app.Find("tbody tr span[style*=pointer]"));
        app.WaitForAssertion(() => Assert.Contains("ContactId:", app.Markup), Wait);
        // The export link carries the file inline as a data: URI rather than as a server address.
        Assert.Contains("data:", app.FindAll("a").First(a => a.TextContent.Contains("Export to Excel")).GetAttribute("href"));
    }

    [Fact]
    public void Training_on_the_internal_site_shows_one_launch_button()
    {
        var app = OpenAndWait("/accelerate/training_materials", "Launch Training");
        // Assert.Single with a predicate fails on zero launch buttons as well as on several.
        Assert.Single(app.FindAll("button"), b => b.TextContent.Trim() == "Launch Training");
    }

    [Fact]
    public void Wholesaler_sites_list_every_site_but_the_internal_one()
    {
        var app = OpenAndWait("/wholesaler/sites", "Lansator Brokerage");
        // The hrefs are sorted before comparing; the links are the relative /sso-landing paths,
        // and the internal site's path is not among them.
        Assert.Equal(["/sso-landing/sites/demo", "/sso-landing/sites/garvolin", "/sso-landing/sites/wholesaler"],
            app.FindAll("a[title]").Select(a => a.GetAttribute("href")).Order());
    }
}
