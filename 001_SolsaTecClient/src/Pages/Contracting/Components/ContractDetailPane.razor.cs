/*
 * Renders a read-only card for one contract, building the tree by hand from the CurrentContract
 * parameter. It shows the agent name as a heading, an optional carrier logo, and the carrier name
 * with a rule under it. Label/value rows follow for producer number, agent number, upline, level,
 * contract type and line of business, each pairing a fixed label span with a right-aligned value
 * span. Nothing is fetched or changed here. The parent must supply a non-null contract whose
 * ContractedAs is non-null, because both the upline row and the contract-type row read its Name.
 */
using SolsaTec.Shared.Models.ContractingModels;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace SolsaTec.Client.Pages.Contracting.Components;

[Authorize]
public class ContractDetailPane : ComponentBase
{
    /// <summary>
    /// Valueless attribute added to every element and also written inline in the literal markup
    /// strings below. Scoped stylesheet rules match on it, so any change here must be repeated in
    /// every one of those strings.
    /// </summary>
    private const string ScopeId = "b-82ob640n2k";

    /// <summary>
    /// Must be set by the parent; every render dereferences it and its ContractedAs without a null
    /// check.
    /// </summary>
    [Parameter, EditorRequired] public ContractStatus CurrentContract { get; set; }    

    /// <summary>
    /// Sequence numbers are fixed per source position so the renderer can diff one render against
    /// the next. When editing, keep each number unique and never reuse one for a different element.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "contractDetailCard");
        builder.AddAttribute(2, ScopeId);

        builder.OpenElement(3, "h5");
        builder.AddAttribute(4, "class", "nameText");
        builder.AddAttribute(5, ScopeId);
        builder.AddContent(6, CurrentContract.AgentName);
        builder.CloseElement();

        // The image is emitted only when a logo URI is present, so a carrier without one shows
        // just its name; the alt text is the carrier name plus " Logo Image".
        if (!string.IsNullOrEmpty(CurrentContract.CarrierLogoUri))
        {
            builder.OpenElement(7, "img");
            builder.AddAttribute(8, "id", "carrierLogo");
            builder.AddAttribute(9, "src", CurrentContract.CarrierLogoUri);
            builder.AddAttribute(10, "alt", CurrentContract.CarrierName + " Logo Image");
            builder.AddAttribute(11, ScopeId);
            builder.CloseElement();
        }

        builder.OpenElement(12, "div");
        builder.AddAttribute(13, "class", "carrierNameDiv");
        builder.AddAttribute(14, ScopeId);
        builder.OpenElement(15, "h6");
        builder.AddAttribute(16, ScopeId);
        builder.AddContent(17, CurrentContract.CarrierName);
        builder.CloseElement();
        // Raw markup is inserted as HTML without passing through the builder, so the scope
        // attribute has to be spelled out inside the string.
        builder.AddMarkupContent(18, "\n        <hr b-82ob640n2k>");
        builder.CloseElement();
        builder.AddMarkupContent(19, "\n    ");

        builder.OpenElement(20, "div");
        builder.AddAttribute(21, "class", "textSpacing");
        builder.AddAttribute(22, ScopeId);
        builder.AddMarkupContent(23, "<span b-82ob640n2k>\n            National Producer Number\n        </span>\n        ");
        builder.OpenElement(24, "span");
        builder.AddAttribute(25, "class", "rightText");
        builder.AddAttribute(26, ScopeId);
        builder.AddContent(27, CurrentContract.Npn);
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(28, "\n    ");

        builder.OpenElement(29, "div");
        builder.AddAttribute(30, "class", "textSpacing");
        builder.AddAttribute(31, ScopeId);
        builder.AddMarkupContent(32, "<span b-82ob640n2k>\n            Agent Number\n        </span>\n        ");
        builder.OpenElement(33, "span");
        builder.AddAttribute(34, "class", "rightText");
        builder.AddAttribute(35, ScopeId);
        builder.AddContent(36, CurrentContract.AgentNumber);
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(37, "\n    ");

        builder.OpenElement(38, "div");
        builder.AddAttribute(39, "class", "textSpacing");
        builder.AddAttribute(40, ScopeId);
        builder.AddMarkupContent(41, "<span b-82ob640n2k>\n            Immediate Upline\n        </span>");
        // With no upline the row keeps its label but shows no value. Otherwise the value reads the
        // contract type name, a colon, then the upline, so an Agency contract shows "Agency: "
        // followed by the upline text.
        if (!string.IsNullOrEmpty(CurrentContract.ImmediateUpline))
        {
            builder.OpenElement(42, "span");
            builder.AddAttribute(43, "class", "rightText upline-text");
            builder.AddAttribute(44, ScopeId);
            builder.AddContent(45, CurrentContract.ContractedAs.Name);
            builder.AddContent(46, ": ");
            builder.AddContent(47, CurrentContract.ImmediateUpline);
            builder.CloseElement();
        }
        builder.CloseElement();
        builder.AddMarkupContent(48, "\n    ");

        builder.OpenElement(49, "div");
        builder.AddAttribute(50, "class", "textSpacing");
        builder.AddAttribute(51, ScopeId);
        builder.AddMarkupContent(52, "<span b-82ob640n2k>\n            Level\n        </span>\n        ");
        builder.OpenElement(53, "span");
        builder.AddAttribute(54, "class", "rightText");
        builder.AddAttribute(55, ScopeId);
        builder.AddContent(56, CurrentContract.Level);
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(57, "\n    ");

        builder.OpenElement(58, "div");
        builder.AddAttribute(59, "class", "textSpacing");
        builder.AddAttribute(60, ScopeId);
        builder.AddMarkupContent(61, "<span b-82ob640n2k>\n            Contract Type\n        </span>");
        // The value depends on the contract type name: "Agent" pairs it with the agent's own name,
        // and "Agency" pairs it with ContractedAsName. Any other name, including a different
        // letter case, leaves the row with only its label. Each branch has its own sequence range,
        // so the diff treats the two spans as distinct.
        switch (CurrentContract.ContractedAs.Name)
        {
            case "Agent":
                builder.OpenElement(62, "span");
                builder.AddAttribute(63, "class", "rightText agent-agency-text");
                builder.AddAttribute(64, ScopeId);
                builder.AddContent(65, CurrentContract.ContractedAs.Name);
                builder.AddContent(66, ": ");
                builder.AddContent(67, CurrentContract.AgentName);
                builder.CloseElement();
                break;
            case "Agency":
                builder.OpenElement(68, "span");
                builder.AddAttribute(69, "class", "rightText agent-agency-text");
                builder.AddAttribute(70, ScopeId);
                builder.AddContent(71, CurrentContract.ContractedAs.Name);
                builder.AddContent(72, ": ");
                builder.AddContent(73, CurrentContract.ContractedAsName);
                builder.CloseElement();
                break;
        }
        builder.CloseElement();
        builder.AddMarkupContent(74, "\n    ");

        builder.OpenElement(75, "div");
        builder.AddAttribute(76, "class", "textSpacing");
        builder.AddAttribute(77, ScopeId);
        builder.AddMarkupContent(78, "<span b-82ob640n2k>\n            LOB\n        </span>\n        ");
        builder.OpenElement(79, "span");
        builder.AddAttribute(80, "class", "rightText");
        builder.AddAttribute(81, ScopeId);
        builder.AddContent(82, CurrentContract.LineOfBusiness);
        builder.CloseElement();
        builder.CloseElement();

        builder.CloseElement();
    }
}
