/*
 * Renders a fixed privacy-policy page as a component written directly against the render tree
 * instead of Razor markup. It emits a heading and rule, then one container div holding the policy
 * sections as static markup blocks. That container ends with a contact paragraph that wraps a
 * mailto link in a NavLink. Nothing is read from parameters or state, so every render produces the
 * same tree. The Authorize attribute makes route-level authorization apply when the component is
 * reached as a page through an authorizing router view.
 */
using System.Linq;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Routing;

namespace SolsaTec.Client.Shared.Disclosures
{
    [Authorize]
    public class PrivacyPolicyDisclosure: ComponentBase
    {
        /// <summary>
        /// Each sequence number is a literal that is unique within this method. The renderer
        /// compares frames across renders by these numbers, so they must stay constant and never be
        /// computed at run time.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // The title and horizontal rule are one raw markup block emitted before the container
            // div opens, so they sit outside it. AddMarkupContent inserts the string as HTML
            // without encoding.
            builder.AddMarkupContent(0, "<div><h4><b>Privacy Policy</b></h4></div>\n<hr style=\"height: 3px; border: none; border-radius: 3px;\">\n");
            // Opens the container for all policy text. It stays open until the final CloseElement
            // at the end of the method, and the two must stay paired.
            builder.OpenElement(1, "div");
            // The policy body is split into one markup frame per heading or paragraph. The
            // trailing newline and spaces in each string only format the resulting HTML source.
            builder.AddMarkupContent(2, "<p>Northwind has adopted this policy out of concern for the privacy of our website users, customers, and visitors (\"Users\") to our website. This privacy policy explains our practices with respect to the collection, use, and disclosure of personal and non-personal information provided by Users. By using the website or signing up for our services, you are agreeing to, and accepting our Privacy Policy and the terms and conditions of our website.</p>\n\n    ");
            builder.AddMarkupContent(3, "<h5>Collection of Information</h5>\n\n    ");
            builder.AddMarkupContent(4, "<p>Personal Information. Generally we collect personal information from Site Users when they voluntarily submit it to us. Personal information may include, but not limited to, first and last name, telephone number, physical address, email address, business profile, marketing techniques, insurance carrier appointments, payment method, credit card number, credit card expiration date, and password.</p>\n\n    ");
            builder.AddMarkupContent(5, "<p>Non-personal information. Certain non-personal information about Site visits is collected by the standard operation of the Site. The non-personal Information we collect includes the type of operating system in use (e.g., Macintosh or Windows), the type of browser being used by the Site User, IP address, and the domain name from which visitors accessed the Site (e.g., Yahoo.com).</p>\n\n    ");
            builder.AddMarkupContent(6, "<p>In addition, we may collect information about Users’ browsing behavior, such as the date and time of each Site visit, the area or pages of our Site visited, the amount of time spent viewing the Site, the number of times the User returns to the Site, and other click-stream data (collectively, the \"Browsing Behavior Information\"). We may use cookies (small text files that are stored on the User’s computers when the User accesses our Site) or Google Analytics to collect Browsing Behavior Information and to store User names, passwords, and other preferences so that Users do not have to re-enter information. We may associate information we collect through cookies with the personal information we collect about Users.</p>\n\n    ");
            builder.AddMarkupContent(7, "<p>Users may decline cookies, but in doing so they may not be able to use the Site. The \"help\" tab of the toolbar on most browsers explains how to configure a browser to not accept new cookies; how to have the browser inform a User when they receive a new cookie; and how to erase cookies from their hard drives. You should be aware that advertisers on the Site may use their own cookies.</p>\n\n    ");
            builder.AddMarkupContent(8, "<h5>Use of Information</h5>\n\n    ");
            builder.AddMarkupContent(9, "<p>Northwind may use information collected from Users (\"User Information\") for several purposes, including, but not limited to: (1) to facilitate on line purchases; (2) to fulfill orders; (3) to send marketing materials, product information, and other communications to User; (4) to conduct internal review and analysis of the Site; (5) to help us better understand Users of the Site; (6) to respond to specific requests from Users; (7) to protect the security or integrity of the Site, User Information will be used for purposes of conducting internal reviews of the Site; monitoring the Site, and providing an enhanced on line experience for the User.</p>\n\n    ");
            builder.AddMarkupContent(10, "<h5>Disclosure of Information</h5>\n\n    ");
            builder.AddMarkupContent(11, "<p>We may transfer or otherwise disclose the User Information to employees, independent contractors, subsidiaries, consultants, affiliates, business partners, service providers, and suppliers if the disclosure will enable a business, professional, or technical support function for us, or to send relevant promotional or marketing communications to Users. We may also disclose User Information if required to do so by law, in response to a judicial process, and, as permitted under applicable law, to provide information to law enforcement agencies or in connection with an investigation on a matter related to public safety.</p>\n\n    ");
            builder.AddMarkupContent(12, "<h5>Security of Information</h5>\n\n    ");
            builder.AddMarkupContent(13, "<p>We maintain physical, electronic, and procedural safeguards to protect your personal information. We allow access to personal information only to persons or entities engaging in activities provided for by this Privacy Policy. We use several technologies to protect information.</p>\n\n    ");
            builder.AddMarkupContent(14, "<h5>Unforeseen Circumstances</h5>\n\n    ");
            builder.AddMarkupContent(15, "<p>In the event Northwind or any of its assets are acquired by a third–party, personal information acquired by us may be one of the assets transferred.</p>\n\n    ");
            // The ampersand is written as an HTML entity because markup content is inserted as raw
            // HTML.
            builder.AddMarkupContent(16, "<h5>Acceptance of Privacy Terms &amp; Conditions</h5>\n\n    ");
            builder.AddMarkupContent(17, "<p>By visiting the Site or the associated services, Users agree to the practices described in this Privacy Policy. To the extent that any of the Third-party sites accessible through this Site have privacy practices different from those stated in this Privacy Policy, those Third-party practices govern the collection and use of information. We are not responsible for the policies, content, and practices of other companies.</p>\n\n    ");
            builder.AddMarkupContent(18, "<h5>Changes to this Privacy Statement</h5>\n\n    ");
            builder.AddMarkupContent(19, "<p>We reserve the right to change the terms of this Privacy policy. To ensure that Users are aware of current privacy practices, we recommend that Users consult this Site regularly.</p>\n\n    ");
            builder.AddMarkupContent(20, "<h5>Contact Us</h5>\n\n    ");

            // The contact paragraph is built frame by frame instead of as one markup string
            // because it must host a component, which raw markup cannot contain.
            builder.OpenElement(21, "p");
            // AddContent text is HTML-encoded, unlike the markup blocks above.
            builder.AddContent(22, "For questions regarding this Online Privacy Policy or other issues, please email us at ");
            // NavLink renders an anchor, so the href attribute and the child text become the link
            // target and its label.
            builder.OpenComponent<NavLink>(23);
            builder.AddAttribute(24, "href", "mailto:legal@northwind.example");
            // The label is a RenderFragment that the NavLink invokes with its own builder when it
            // renders its content.
            builder.AddAttribute(25, "ChildContent", (RenderFragment)(linkBuilder => linkBuilder.AddContent(26, "Legal@Northwind.example")));
            builder.CloseComponent();
            // The closing period follows the link component inside the same paragraph.
            builder.AddContent(27, ".");
            builder.CloseElement();

            // Closes the container div opened at sequence 1.
            builder.CloseElement();
        }
    }
}
