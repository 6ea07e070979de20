/*
 * Exercises the family-entry parts of the page through clicks and modal forms: the deceased's
 * details, spouses, parents and the relative trees. Each test renders MainErthComponent, fills a
 * modal with FillAndConfirm, then checks both the markup and what IRepository holds. The tests
 * also pin rules the UI keeps: at most four wives, a single husband, duplicate ajdad refused, a
 * child's AbiOmmi fixed by its parent, and an AbiOmmi change reaching the child as well.
 */
using System.Linq;
using System.Threading.Tasks;
using Bunit;
using ErthOnline.Models;
using ErthOnline.Shared;
using Microsoft.AspNetCore.Components;
using Xunit;

namespace ErthOnline.Tests
{
    public class FamilyTests : ErthTestContext
    {
        /// <summary>
        /// Types the name, sets each select in page order, ticks the first checkbox if the modal
        /// has one, and presses the primary button. Selects beyond the given selections keep their
        /// current values.
        /// </summary>
        private static void FillAndConfirm<T>(IRenderedComponent<T> cut, string fullName, params string[] selections) where T : IComponent
        {
            cut.Find(".modal input[type=text]").Input(fullName);
            var selects = cut.FindAll(".modal select");
            for (int i = 0; i < selections.Length; i++)
                selects[i].Change(selections[i]);
            cut.FindAll(".modal input[type=checkbox]").FirstOrDefault()?.Change(true);
            cut.Find(".modal .btn-primary").Click();
        }

        [Fact]
        public async Task DeceasedDetails_EditsAndAGenderChangeEmptiesTheSpousesUntilShownAgain()
        {
            var cut = Render<MainErthComponent>();
            var movareth = cut.FindComponent<MovarethComponent>();
            movareth.Find("input[type=text]").Input("مرحومه مریم");
            movareth.Find("input[type=number]").Change("5000");
            Assert.Equal("مرحومه مریم", Repository.MovarethFullName);
            Assert.Equal(5000, Repository.MovarethTarakeh);
            await cut.InvokeAsync(() => Repository.AddHamsar("زوجه یک"));
            await cut.InvokeAsync(() => Repository.AddHamsar("زوجه دو"));

            // Unticking the box makes the deceased female; the wives no longer fit, so the spouse
            // list is emptied and its section is hidden.
            movareth.Find("input[type=checkbox]").Change(false);

            Assert.False(Repository.MovarethGender);
            Assert.Empty(Repository.Hamsaran());
            Assert.Empty(cut.FindComponents<HamsarComponent>());
            // The spouse section comes back only through this button.
            cut.FindAll("button").Single(button => button.TextContent == "همسر تغییر کرد.نمایش مجدد").Click();
            var hamsar = cut.FindComponent<HamsarComponent>();
            hamsar.Find("img[src='/images/addIcon.png']").Click();
            Assert.Equal("افزودن زوج", hamsar.Find(".modal-title").TextContent);
            FillAndConfirm(hamsar, "زوج");
            Assert.Equal(Gender.Male, Repository.Hamsaran().Single().Gender);
            // With a female deceased, one husband is the limit, so the add icon goes away.
            Assert.Empty(hamsar.FindAll("img[src='/images/addIcon.png']"));
        }

        [Fact]
        public void Spouses_AMaleDeceasedTakesUpToFourWivesAndEachCanBeRemoved()
        {
            var hamsar = Render<MainErthComponent>().FindComponent<HamsarComponent>();
            hamsar.Find("img[src='/images/addIcon.png']").Click();
            // Confirm stays disabled until a name is entered.
            Assert.True(hamsar.Find(".modal .btn-primary").HasAttribute("disabled"));
            FillAndConfirm(hamsar, "زوجه ۱");
            foreach (var name in new[] { "زوجه ۲", "زوجه ۳", "زوجه ۴" })
            {
                hamsar.Find("img[src='/images/addIcon.png']").Click();
                FillAndConfirm(hamsar, name);
            }

            // Four wives reach the limit, which hides the add icon.
            Assert.Equal(4, hamsar.FindAll("td").Count);
            Assert.Empty(hamsar.FindAll("img[src='/images/addIcon.png']"));
            // Removing the second wife keeps the others in order and brings the add icon back.
            hamsar.FindAll("img[src='images/removeIcon.png']")[1].Click();
            Assert.Equal(new[] { "زوجه ۱", "زوجه ۳", "زوجه ۴" }, Repository.Hamsaran().Select(h => h.FullName));
            Assert.Single(hamsar.FindAll("img[src='/images/addIcon.png']"));
        }

        [Fact]
        public void Parents_AreAddedShownAndRemoved()
        {
            var parents = Render<MainErthComponent>().FindComponent<ParentsComponent>();
            parents.Find("img[src='/images/manAdd.png']").Click();
            Assert.True(parents.Find(".modal .btn-primary").HasAttribute("disabled"));
            FillAndConfirm(parents, "حسن");
            parents.Find("img[src='/images/womanAdd.png']").Click();
            FillAndConfirm(parents, "مریم");
            Assert.Equal(new[] { "حسن", "مریم" }, parents.FindAll("td").Select(td => td.TextContent.Trim()));
            Assert.True(Repository.GetFather().IsAlive);

            // The first remove icon is on the father's row.
            parents.FindAll("img[src='images/removeIcon.png']")[0].Click();

            Assert.Null(Repository.GetFather());
            Assert.Equal("مریم", Repository.GetMother().FullName);
            Assert.Single(parents.FindAll("img[src='/images/manAdd.png']"));
        }

        [Fact]
        public void Tree_IsBuiltRenamedToggledAndPruned()
        {
            var tree = Render<MainErthComponent>().FindComponents<TreeViewErth>()[0];
            tree.Find(".card-header img").Click();
            tree.Find(".modal input[type=text]").Input("پسر");
            // A name alone does not enable confirm; a gender must be chosen as well.
            Assert.True(tree.Find(".modal .btn-primary").HasAttribute("disabled"));
            FillAndConfirm(tree, "پسر", "Male");
            // Selecting the node shows its action icons, including add child.
            tree.Find(".tree-view-node").Click();
            tree.Find(".tree-view-node img[src='/images/addIcon.png']").Click();
            FillAndConfirm(tree, "نوه", "Female");
            // The new child stays folded under its parent until the toggle opens it.
            tree.Find(".tree-view-toggle").Click();
            Assert.Equal("نوه", tree.FindAll(".tree-view-node")[1].TextContent.Trim());

            tree.Find(".tree-view-node img[src='/images/editPerson.png']").Click();
            // With no selections given, the edit keeps the gender as it was.
            FillAndConfirm(tree, "پسر بزرگ");
            // The man icon flips the gender to female, and the manMovareth icon marks the person
            // dead, which together show the single womandead icon.
            tree.Find(".tree-view-node img[src='/images/man.png']").Click();
            tree.Find(".tree-view-node img[src='/images/manMovareth.png']").Click();
            var son = Repository.GetChildren().Single();
            Assert.Equal(("پسر بزرگ", Gender.Female, false), (son.FullName, son.Gender, son.IsAlive));
            Assert.Single(tree.FindAll("img[src='/images/womandead.png']"));
            // The footer shows the selected person's name.
            Assert.Equal("پسر بزرگ", tree.Find(".card-footer").TextContent);

            // Removal first asks for confirmation naming the person, then drops the whole branch,
            // grandchild included.
            tree.Find(".tree-view-node img[src='/images/removeIcon.png']").Click();
            Assert.Contains("پسر بزرگ", tree.Find(".modal-body").TextContent);
            tree.Find(".modal .btn-primary").Click();
            Assert.Empty(Repository.GetChildren());
            Assert.Empty(tree.FindAll(".tree-view li"));
        }

        [Fact]
        public void Tree_OfRelativesAsksAbiOmmiAndItsIconReachesTheWholeTree()
        {
            var trees = Render<MainErthComponent>().FindComponents<TreeViewErth>();
            var ajdad = trees[1];
            ajdad.Find(".card-header img").Click();
            // For ajdad, gender offers no Neutral, and line offers no Abavaini.
            Assert.DoesNotContain("Neutral", ajdad.Find(".modal select").InnerHtml);
            Assert.DoesNotContain("Abavaini", ajdad.FindAll(".modal select")[1].InnerHtml);
            FillAndConfirm(ajdad, "جد پدری", "Male", "Abi");
            ajdad.Find(".card-header img").Click();
            // A second paternal grandfather is refused: the repository keeps only the first, and
            // the tree shows a duplicate-lineage alert naming the rejected person until its button
            // dismisses it.
            FillAndConfirm(ajdad, "جد پدری دوم", "Male", "Abi");
            Assert.Equal(AbiOmmi.Abi, Repository.GetAjdad().Single().AbiOmmi);
            Assert.Contains("نسب تکراری", ajdad.Find(".alert-danger").TextContent);
            Assert.Contains("(جد پدری دوم) قبلا اضافه شده است", ajdad.Find(".alert-danger").TextContent);
            ajdad.Find(".alert-danger button").Click();
            Assert.Empty(ajdad.FindAll(".alert-danger"));

            var brothersAndSisters = trees[2];
            brothersAndSisters.Find(".card-header img").Click();
            brothersAndSisters.Find(".modal input[type=text]").Input("برادر");
            brothersAndSisters.Find(".modal select").Change("Male");
            // For a brother, the AbiOmmi line must also be chosen before confirm is enabled.
            Assert.True(brothersAndSisters.Find(".modal .btn-primary").HasAttribute("disabled"));
            FillAndConfirm(brothersAndSisters, "برادر", "Male", "Abi");
            brothersAndSisters.Find(".tree-view-node").Click();
            brothersAndSisters.Find(".tree-view-node img[src='/images/addIcon.png']").Click();
            // A brother's child takes its parent's line, so that select is disabled.
            Assert.True(brothersAndSisters.FindAll(".modal select")[1].HasAttribute("disabled"));
            FillAndConfirm(brothersAndSisters, "برادرزاده", "Female");

            // Clicking the abi icon sets the brother's line to Ommi, and his child's line follows.
            brothersAndSisters.Find(".tree-view-node img[src='/images/abi.png']").Click();

            var brother = Repository.GetBrothersAndSisters().Single();
            Assert.Equal((AbiOmmi.Ommi, AbiOmmi.Ommi), (brother.AbiOmmi, brother.Children.Single().AbiOmmi));
            Assert.Single(brothersAndSisters.FindAll("img[src='/images/ommi.png']"));
        }
    }
}
