/*
 * Renders the fixed terms-of-use text as raw HTML, optionally preceded by a heading and a
 * horizontal rule. Both blocks are string constants inserted with AddMarkupContent, so the
 * renderer emits them without encoding and without building separate element frames. HideTitle
 * lets a host that supplies its own heading drop the built-in one.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace SolsaTec.Client.Shared.Disclosures;

[Authorize]
public class TermsOfUseDisclosure : ComponentBase
{
    /// <summary>
    /// Heading block: a bold h4 title followed by a 3px rule with rounded ends and no border; it
    /// renders only when HideTitle is false.
    /// </summary>
    private const string TitleMarkup =
        "<div><h4><b>Terms Of Use</b></h4></div>\n    <hr style=\"height: 3px; border: none; border-radius: 3px;\">";

    /// <summary>
    /// The whole legal text sits in one outer div: paragraphs of plain, bold and upper-case
    /// clauses, plus two ml-4 indented blocks of lettered items. The first block lists prohibited
    /// uses (a) to (h), and the second lists the details an infringement notice must contain (a) to
    /// (f). Every piece is a literal joined with +, so the whole remains a const string. The
    /// embedded \n and spaces become whitespace text between paragraphs and do not change the
    /// layout. Edits must keep the tags balanced, because the text is emitted verbatim and an
    /// unclosed tag would swallow the markup that follows.
    /// </summary>
    private const string TermsMarkup =
        "<div><p>Contoso Partners LLC and its affiliates and related companies (collectively \"CP\") operate the website and other sites and web pages linked thereto (the \"Sites\") linked to these Terms of Use for the limited purpose of providing information, services, and related features (the \"Services\") to authorized users only.</p>\n" +
        "        <p><strong>By visiting, using or viewing any part of the Sites, you represent that you are a user authorized by CP to access and use the Sites, and agree to these Terms of Use.</strong></p>\n" +
        "    <p>If you do not agree to the Terms of Use and any additional terms contained with the Sites you are not authorized to access or use the Sites. The Terms of Use may change over time.</p>\n" +
        "    <p>THESE TERMS OF USE CONSTITUTE A LEGALLY BINDING AGREEMENT BETWEEN THE YOU AND CP REGARDING THE TERMS ON WHICH CP OFFERS YOU ACCESS TO SITES AND THE SERVICES.</p>\n" +
        "    <p>The Site, the Services, and all data and information and/or content that you see, hear, or otherwise experience on the Sites or by obtaining the Services (the \"Content\") belongs to CP, or its partners, affiliates, contributors, or third parties and may be protected by U.S. and international copyright, trademark, intellectual property and other laws. Content provided by third-parties is used on the website with the permission of such third parties.</p>\n" +
        "    <p>All copyrights and other rights in and to the Content are reserved</p>\n" +
        "    <p>No advice or information, whether oral or written, obtained by you from CP or from the Sites shall create or imply any warranty not expressly stated in these Terms of Use.</p>\n" +
        "    <p>Nothing contained within the Sites constitutes a recommendation that any particular financial, planning, insurance or investment strategy is suitable for any specific person.</p>\n" +
        "    <p>You agree to comply with all applicable laws, rules and regulations in connection with your use of the Sites, the Services and the Content. Without limiting the generality of the foregoing, you agree to comply with all local laws applicable to you regarding the provision of insurances, securities or financial services offered by you to any person or to your online conduct and, to the extent applicable, laws relating to the transmission of private, personal, health, or other confidential or sensitive data.</p>\n" +
        "    <p>You may download, print, and store selected portions of the Content, provided that you (1) do not copy or post the Content on any network computer or transmit, distribute, publish or broadcast the Content in any media, including without limitation, a website; and (2) do not modify or alter the Content in any way, or delete or change any copyright or trademark notice.</p>\n" +
        "    <p>No right, title, or interest in any copied or downloaded Content is transferred to you as a result of any such copying or downloading. CP reserves complete title and full intellectual property rights in any Content you copy or download from this website.</p>\n" +
        "    <p>You agree not to alter, modify, reformat, copy, download, reproduce, duplicate, display, distribute, repost, transmit, publish, license, sell, rent, transfer, or create derivative works from any Content obtained from the Sites or the Services, except as expressly permitted by these Terms of Use. Moreover, you may not use any of the marks appearing in the Sites or Content without express written consent from the owner, except as permitted by applicable law.</p>\n" +
        "    <p>CP reserves the right to add, modify or delete the Content and any other information on the Sites at any time in its sole discretion, at any time without cause. The Sites, the Services, and the Content may be updated by CP at any time without prior notice.</p>\n" +
        "    <p>CP may terminate access to any user and use of the Sites, immediately, in its sole discretion, at any time with or without cause.</p>\n" +
        "    <p>You agree to notify CP immediately if you believe someone else has obtained your User ID and password or any unauthorized access to the Sites has occurred or may occur.</p>\n" +
        "    <p>As the user of the Sites you take full and sole responsibility for purchasing, or acquiring and utilizing any necessary equipment and services used in visiting the Sites, including paying for all associated costs. The Sites are for use at your own cost.</p>\n" +
        "    <p>If you are logging in as an agent associate you agree to only access the provided systems and tools to assist your agent in activities unrelated to the sale, solicitation or negotiation of insurance, unless you are properly licensed to do so.</p>\n" +
        "    <p>Any use of the Sites is done at your own risk and you will be solely responsible for any damage to your computer system or loss of data that results from the use of the Sites.</p>\n" +
        "    <p>You shall not in connection with your use of the Sites:</p>\n" +
        "    <div class=\"ml-4\"><p>(a) Use the Sites for any unlawful or harmful purpose;</p>\n" +
        "        <p>(b) Express or imply that any statements you make to any other person are endorsed by CP, without its prior written consent;</p>\n" +
        "        <p>(c) Modify, adapt, sublicense, translate, sell, reverse engineer, decompile or disassemble any portion of the Sites;</p>\n" +
        "        <p>(d) Introduce any harmful, malicious, or unauthorized code into the systems of CP hosting the Sites;</p>\n" +
        "        <p>(e) \"Frame\" or \"mirror\" any part of the Sites without our prior written authorization;</p>\n" +
        "        <p>(f) Use any robot, spider, site search/retrieval application, or other manual or automatic device or process to download, retrieve, index, \"data mine,\" or in any way reproduce or circumvent the navigational structure or presentation of the Sites or the Content;</p>\n" +
        "        <p>(g) Harvest or collect information about visitors to the Sites without their express consent.</p>\n" +
        "        <p>(h) Restrict or inhibit any other visitor from using the Sites, including, without limitation, by means of \"hacking\" or defacing any portion of the Sites.</p></div>\n" +
        "    <p>All information on the Sites, all information provided as part of the Services, and all Content is subject to applicable statutes and regulations.</p>\n" +
        "    <p>While the information contained on the Sites or otherwise included within the Content or as part of the Services has been compiled in good faith, no representation is made as to its completeness or accuracy.</p>\n" +
        "    <p>CP makes no warranties as to the accuracy of any information contained within the Sites or otherwise included within the Content or as part of the Services.</p>\n" +
        "    <p>ALL INFORMATION AND CONTENT IS FURNISHED WITHOUT WARRANTY OF ANY KIND, EXPRESS OR IMPLIED, INCLUDING BUT NOT LIMITED TO IMPLIED WARRANTIES OF MERCHANTABILITY, FITNESS FOR A PARTICULAR PURPOSE, OR NON-INFRINGEMENT.</p>\n" +
        "    <p>CP DOES NOT WARRANT THE ACCURACY OR COMPLETENESS OF THE INFORMATION PROVIDED BY THE SITES OR AS PART OF THE SERVICES.</p>\n" +
        "    <p>CP DOES NOT WARRANT THAT THE FUNCTIONS PERFORMED BY THE SITES OR THE SERVICES WILL BE UNINTERRUPTED, TIMELY, SECURE, OR ERROR-FREE, OR THAT DEFECTS IN THE SITES OR THE SERVICES WILL BE CORRECTED.</p>\n" +
        "    <p>THE SITES, SERVICES, AND CONTENT ARE PROVIDED ON AN \"AS IS\" AND \"AS AVAILABLE\" BASIS.</p>\n" +
        "    <p>CP SHALL NOT BE LIABLE, IN NEGLIGENCE OR OTHERWISE, TO ANY PERSON FOR ANY ERROR, OMISSION OR INCOMPLETENESS OF SUCH INFORMATION OR CONTENT, OR FOR DETRIMENTAL RELIANCE ON SUCH INFORMATION, NOR SHALL CP BE UNDER ANY OBLIGATION TO ADVISE ANY PERSON OF ANY ERROR THEREIN.</p>\n" +
        "    <p>CP SHALL NOT BE LIABLE FOR ANY LOSS OR DAMAGE ARISING EITHER DIRECTLY OR INDIRECTLY FROM ANY USE OF THE SITES, THE SERVICES OR ANY CONTENT CONTAINED THEREIN (INCLUDING THIRD-PARTY INFORMATION). IT IS YOUR SOLE RESPONSIBILITY TO EVALUATE THE ACCURACY, COMPLETENESS AND USEFULNESS OF ALL INFORMATION OR CONTENT PROVIDED BY THE SITES OR AS PART OF THE SERVICES.</p>\n" +
        "    <p>YOU UNDERSTAND AND AGREE THAT UNDER NO CIRCUMSTANCES WILL CP BE LIABLE FOR ANY DAMAGES WHATSOEVER, INCLUDING, BUT NOT LIMITED TO, (I) ANY DIRECT, INCIDENTAL, CONSEQUENTIAL, EXEMPLARY, OR INDIRECT DAMAGES (INCLUDING, BUT NOT LIMITED TO, DAMAGES FOR LOSS OF BUSINESS PROFITS, BUSINESS INTERRUPTION, LOSS OF DATA, PROGRAMS, OR INFORMATION, AND THE LIKE) ARISING OUT OF THE USE OF OR INABILITY TO USE THE SITES, THE SERVICES, OR THE CONTENT (II) ANY CLAIM ATTRIBUTABLE TO ERRORS, OMISSIONS, OR OTHER INACCURACIES IN THE SITES, THE SERVICES, OR THE CONTENT OR DOWNLOADED THROUGH THE SITES, (III) UNAUTHORIZED ACCESS TO OR ALTERATION OF YOUR TRANSMISSIONS OR DATA, (IV) STATEMENTS OR CONDUCT OF ANY THIRD</p>\n" +
        "    <p>PARTY ON THE SITES OR AS PART OF THETHE SERVICES, OR (V) ANY OTHER MATTER RELATING TO THE SITES OR THE SERVICES, EVEN IF CP HAS BEEN ADVISED OF THE POSSIBILITY OF SUCH DAMAGES.</p>\n" +
        "    <p>The sole and exclusive maximum liability of CP for any damages or losses shall be the amount paid to CP directly by the user, if any, for access to the Sites or the Services.</p>\n" +
        "    <p>Regardless of any statute or law to the contrary, any claim or cause of action arising out of or related to use of the Sites or the Services must be filed within one year after such claim or cause of action arose or be forever barred.</p>\n" +
        "    <p>You agree to indemnify, defend and hold CP, and its parent company, affiliates, officers, directors, employees, agents and representatives harmless from and against any and all claims, damages, losses, costs (including reasonable attorneys' fees), or other expenses that arise directly or indirectly out of or from (a) your violation of these Terms of Use; (b) your use of the Sites and the Services; or (c) your violation of the rights of any third party.</p>\n" +
        "    <p>CP forbids copying, distribution, modification, public display, or any other use of copyrighted works that causes an infringement of the copyright holder's rights. As a condition to your use of the Sites and the Services, you agree that you will not use the Sites to infringe the intellectual property rights of others. In accordance with the Digital Millennium Copyright Act of 1998, CP will reply to any claims of copyright infringement. If you own a copyright you believe to be infringed, report your notice of infringement by emailing CP at complianceconnection@contoso.example. Include the details below:</p>\n" +
        "    <div class=\"ml-4\"><p>(a) An electronic signature of the person authorized to act on behalf of the owner of the copyright or other intellectual property interest.</p>\n" +
        "        <p>(b) Description of the copyrighted work or other intellectual property that you claim has been infringed.</p>\n" +
        "        <p>(c) A description and link of where the material that you claim is infringing is located on the site.</p>\n" +
        "        <p>(d) Your address, telephone number, fax number and email address.</p>\n" +
        "        <p>(e) A statement by you that you have a good faith belief that the disputed use is not authorized by the copyright owner, its agent, or the law.</p>\n" +
        "        <p>(f) A statement by you, made under penalty of perjury, that the above information in your Notice is accurate and that you are the copyright or intellectual property owner or authorized to act on the copyright or intellectual property owner's behalf.</p></div></div>";

    /// <summary>
    /// Defaults to false, so the heading shows unless a parent opts out.
    /// </summary>
    [Parameter]
    public bool HideTitle { get; set; }

    /// <summary>
    /// Example: HideTitle true renders only TermsMarkup at sequence 1, while false renders
    /// TitleMarkup at 0 and then the terms. The distinct sequence numbers let the diff keep the
    /// terms frame in place when the title toggles.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        if (HideTitle == false)
        {
            // Markup content is inserted without HTML encoding, so only fixed markup like these
            // constants belongs here, never user input.
            builder.AddMarkupContent(0, TitleMarkup);
        }

        // Rendered in every case, whatever HideTitle is.
        builder.AddMarkupContent(1, TermsMarkup);
    }
}
