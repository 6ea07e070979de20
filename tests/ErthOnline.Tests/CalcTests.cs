using System;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Bunit;
using ErthOnline.Models;
using ErthOnline.Services;
using ErthOnline.Shared;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Xunit;

namespace ErthOnline.Tests
{
    /// <summary>
    /// Each expected share is a fraction of the whole estate, and AssertShares also checks what all
    /// of them add up to.
    /// </summary>
    public class CalcTests : ErthTestContext
    {
        /// <summary>
        /// NewFile starts a fresh case on the same scoped repository, so each case in a test
        /// replaces the one before it. Spouses are added in the order given.
        /// </summary>
        private async Task<IRepository> NewCase(bool movarethIsMale, params string[] hamsaran)
        {
            var repository = SubscribedRepository();
            await repository.NewFile(new NewMovarethVM { FullName = "مورث", Gender = movarethIsMale });
            foreach (var hamsar in hamsaran)
                repository.AddHamsar(hamsar);
            return repository;
        }

        /// <summary>
        /// The root goes in at the top of the given tabagheh, and each child goes under the root in
        /// the same tabagheh.
        /// </summary>
        private static void Add(IRepository repository, Tabagheh tabagheh, Person root, params Person[] children)
        {
            repository.AddChild(null, root, tabagheh);
            foreach (var child in children)
                repository.AddChild(root, child, tabagheh);
        }

        [Fact]
        public async Task CalculateErth_ListsTheArticlesAndEachHeirsShareUntilTheCaseChanges()
        {
            var cut = Render<MainErthComponent>();
            await cut.InvokeAsync(() => Repository.LoadMovareth("samples/tabagheh1.json"));

            await cut.FindAll("button").Single(button => button.TextContent == "محاسبه سهم‌الارث").ClickAsync(new MouseEventArgs());

            var result = cut.FindComponent<CalculateErth>();
            // The article text is matched exactly, Persian digits included.
            Assert.Contains("ماد ۹۰۷ و ۹۱۱ ق.م", result.Find("table").TextContent);
            var heirs = result.FindAll(".card .card").ToDictionary(card => card.QuerySelector(".card-header").TextContent);
            Assert.Equal(new[] { "زهرا احمدی", "حسن رضایی", "مریم کریمی", "محمد رضایی", "فاطمه رضایی" }, heirs.Keys);
            var son = heirs["محمد رضایی"];
            // Whitespace is stripped because a fraction renders over several text nodes.
            Assert.Equal(new[] { "13/36", "2/3", "13/36" }, son.QuerySelectorAll(".frac").Select(frac => Regex.Replace(frac.TextContent, @"\s", "")));
            // Both money figures come from the sample's estate, which is why changing the estate
            // below has to discard them.
            Assert.Contains("260,000,000", son.TextContent);
            Assert.Contains("90,000,000", heirs["زهرا احمدی"].TextContent);
            // The calculation must not add anything under a child node.
            Assert.Empty(Repository.GetChildren()[0].Children);

            // Changing the estate must invalidate the result that is already shown.
            await cut.FindComponent<MovarethComponent>().Find("input[type=number]").ChangeAsync(new ChangeEventArgs { Value = "1000" });
            Assert.Empty(result.FindAll(".card .card"));
        }

        [Fact]
        public async Task Tabagheh1_ChildrenParentsAndSpouse()
        {
            //sons and daughters two to one, after the farz of the husband and the mother
            var repository = await NewCase(false, "زوج");
            repository.SetMother("مادر", true);
            Add(repository, Tabagheh.Tabagheh1Children, NewPerson("پسر", Gender.Male));
            Add(repository, Tabagheh.Tabagheh1Children, NewPerson("دختر", Gender.Female));
            repository.Calc();
            // Husband 1/4 and mother 1/6 leave 7/12, which the son and daughter split two to one:
            // 7/18 and 7/36.
            AssertShares(repository, 1, ("زوج", 1.0 / 4), ("مادر", 1.0 / 6), ("پسر", 7.0 / 18), ("دختر", 7.0 / 36));

            //a single daughter and the mother: their farz, and the rest by rad in the same proportion
            repository = await NewCase(true);
            repository.SetMother("مادر", true);
            Add(repository, Tabagheh.Tabagheh1Children, NewPerson("دختر", Gender.Female));
            repository.Calc();
            // The farz is 1/6 + 1/2 = 2/3. The 1/3 left goes back one to three, giving 1/6 + 1/12
            // = 1/4 and 1/2 + 1/4 = 3/4.
            AssertShares(repository, 1, ("مادر", 1.0 / 4), ("دختر", 3.0 / 4));

            //two daughters beside the parents and the husband bear the naghs
            repository = await NewCase(false, "زوج");
            repository.SetFather("پدر", true);
            repository.SetMother("مادر", true);
            Add(repository, Tabagheh.Tabagheh1Children, NewPerson("دختر ۱", Gender.Female));
            Add(repository, Tabagheh.Tabagheh1Children, NewPerson("دختر ۲", Gender.Female));
            repository.Calc();
            // The farz comes to 1/4 + 1/6 + 1/6 + 2/3 = 5/4. The daughters bear the 1/4 overflow,
            // so 2/3 - 1/4 = 5/12 is split as 5/24 each.
            AssertShares(repository, 1, ("زوج", 1.0 / 4), ("پدر", 1.0 / 6), ("مادر", 1.0 / 6), ("دختر ۱", 5.0 / 24), ("دختر ۲", 5.0 / 24));
            // This relies on the second daughter being listed last. She bears half of the 1/4
            // naghs.
            Assert.Equal(1.0 / 8, repository.SahmolErthes.Last().SahmByNaghs, 9);

            //no children: the wife's quarter, the mother's third, the rest to the father
            repository = await NewCase(true, "زوجه");
            repository.SetFather("پدر", true);
            repository.SetMother("مادر", true);
            repository.Calc();
            // 1 - 1/4 - 1/3 = 5/12.
            AssertShares(repository, 1, ("زوجه", 1.0 / 4), ("مادر", 1.0 / 3), ("پدر", 5.0 / 12));

            //two brothers beside the father keep the mother to a sixth, and inherit nothing
            repository = await NewCase(true);
            repository.SetFather("پدر", true);
            repository.SetMother("مادر", true);
            // An Abavaini brother and an Abi brother both count towards keeping the mother to a
            // sixth.
            Add(repository, Tabagheh.Tabagheh2BS, NewPerson("برادر ۱", Gender.Male, AbiOmmi.Abavaini));
            Add(repository, Tabagheh.Tabagheh2BS, NewPerson("برادر ۲", Gender.Male, AbiOmmi.Abi));
            repository.Calc();
            AssertShares(repository, 1, ("مادر", 1.0 / 6), ("پدر", 5.0 / 6));

            //grandchildren stand for their dead parents, two to one
            repository = await NewCase(true);
            Add(repository, Tabagheh.Tabagheh1Children, NewPerson("پسر", Gender.Male, isAlive: false), NewPerson("نوه پسری", Gender.Male), NewPerson("نوه دختری", Gender.Female));
            Add(repository, Tabagheh.Tabagheh1Children, NewPerson("دختر", Gender.Female, isAlive: false), NewPerson("نوه", Gender.Male));
            repository.Calc();
            // The dead son's 2/3 splits two to one into 4/9 and 2/9. The dead daughter's 1/3 goes
            // whole to her one child.
            AssertShares(repository, 1, ("نوه پسری", 4.0 / 9), ("نوه دختری", 2.0 / 9), ("نوه", 1.0 / 3));

            //a living grandchild under the first dead son keeps out a great-grandchild under a later one
            repository = await NewCase(true);
            Add(repository, Tabagheh.Tabagheh1Children, NewPerson("پسر ۱", Gender.Male, isAlive: false), NewPerson("نوه", Gender.Male));
            var deadGrandchild = NewPerson("نوه ۲", Gender.Male, isAlive: false);
            Add(repository, Tabagheh.Tabagheh1Children, NewPerson("پسر ۲", Gender.Male, isAlive: false), deadGrandchild);
            repository.AddChild(deadGrandchild, NewPerson("نبیره", Gender.Male), Tabagheh.Tabagheh1Children);
            repository.Calc();
            // The great-grandchild gets no share at all, not even a zero line.
            AssertShares(repository, 1, ("نوه", 1));
        }

        [Fact]
        public async Task Tabagheh2_BrothersSistersAndGrandparents()
        {
            //a single Ommi sister takes a sixth, the Abavaini brother the rest
            var repository = await NewCase(true);
            Add(repository, Tabagheh.Tabagheh2BS, NewPerson("خواهر امی", Gender.Female, AbiOmmi.Ommi));
            Add(repository, Tabagheh.Tabagheh2BS, NewPerson("برادر", Gender.Male, AbiOmmi.Abavaini));
            repository.Calc();
            AssertShares(repository, 1, ("خواهر امی", 1.0 / 6), ("برادر", 5.0 / 6));

            //a single Abavaini sister: half by farz and the rest by rad, after the wife's quarter
            repository = await NewCase(true, "زوجه");
            Add(repository, Tabagheh.Tabagheh2BS, NewPerson("خواهر", Gender.Female, AbiOmmi.Abavaini));
            repository.Calc();
            AssertShares(repository, 1, ("زوجه", 1.0 / 4), ("خواهر", 3.0 / 4));
            // The sister must be listed last. Her 1/2 farz plus this 1/4 rad makes 3/4.
            Assert.Equal(1.0 / 4, repository.SahmolErthes.Last().SahmByRad, 9);

            //two Abavaini sisters beside the husband: two thirds by farz, less the naghs
            repository = await NewCase(false, "زوج");
            Add(repository, Tabagheh.Tabagheh2BS, NewPerson("خواهر ۱", Gender.Female, AbiOmmi.Abavaini));
            Add(repository, Tabagheh.Tabagheh2BS, NewPerson("خواهر ۲", Gender.Female, AbiOmmi.Abavaini));
            repository.Calc();
            // The farz is 1/2 + 2/3 = 7/6. The sisters bear the 1/6 overflow, so 2/3 - 1/6 = 1/2
            // is split as 1/4 each.
            AssertShares(repository, 1, ("زوج", 1.0 / 2), ("خواهر ۱", 1.0 / 4), ("خواهر ۲", 1.0 / 4));

            //Abi brothers and sisters are removed beside Abavaini ones
            repository = await NewCase(true);
            Add(repository, Tabagheh.Tabagheh2BS, NewPerson("برادر ابوینی", Gender.Male, AbiOmmi.Abavaini));
            Add(repository, Tabagheh.Tabagheh2BS, NewPerson("برادر ابی", Gender.Male, AbiOmmi.Abi));
            Add(repository, Tabagheh.Tabagheh2BS, NewPerson("خواهر ابوینی", Gender.Female, AbiOmmi.Abavaini));
            repository.Calc();
            AssertShares(repository, 1, ("برادر ابوینی", 2.0 / 3), ("خواهر ابوینی", 1.0 / 3));
            // Only Abavaini heirs remain, two to one. The article id is compared exactly.
            Assert.Contains(repository.ArticleLaws, articleLaw => articleLaw.Id == "ماده ۹۱۸ ق.م");

            //an Ommi grandmother and an Ommi sister share the third by farz, and the rest by rad
            repository = await NewCase(true);
            Add(repository, Tabagheh.Tabagheh2Ajdad, NewPerson("جده مادری", Gender.Female, AbiOmmi.Ommi));
            Add(repository, Tabagheh.Tabagheh2BS, NewPerson("خواهر امی", Gender.Female, AbiOmmi.Ommi));
            repository.Calc();
            // Each takes 1/6 of the third, and the 2/3 left goes back in equal parts, giving 1/2
            // each.
            AssertShares(repository, 1, ("جده مادری", 1.0 / 2), ("خواهر امی", 1.0 / 2));
        }

        [Fact]
        public async Task Tabagheh3_AmamAndAkhval()
        {
            //the akhval's third by farz, the rest to the amam by gherabat
            var repository = await NewCase(true);
            Add(repository, Tabagheh.Tabagheh3Amam, NewPerson("عمو", Gender.Male, AbiOmmi.Abavaini));
            Add(repository, Tabagheh.Tabagheh3Akhval, NewPerson("خاله", Gender.Female, AbiOmmi.Abavaini));
            repository.Calc();
            AssertShares(repository, 1, ("عمو", 2.0 / 3), ("خاله", 1.0 / 3));

            //a single Ommi amam takes a sixth of what the wife leaves to the amam
            repository = await NewCase(true, "زوجه");
            Add(repository, Tabagheh.Tabagheh3Amam, NewPerson("عموی امی", Gender.Male, AbiOmmi.Ommi));
            Add(repository, Tabagheh.Tabagheh3Amam, NewPerson("عموی ابوینی", Gender.Male, AbiOmmi.Abavaini));
            repository.Calc();
            // The wife leaves 3/4. The Ommi uncle takes 1/6 of it (1/8), and the Abavaini uncle
            // takes 3/4 - 1/8 = 5/8.
            AssertShares(repository, 1, ("زوجه", 1.0 / 4), ("عموی امی", 1.0 / 8), ("عموی ابوینی", 5.0 / 8));

            //several Ommi amam take a third of what the husband and the akhval leave to the amam
            repository = await NewCase(false, "زوج");
            Add(repository, Tabagheh.Tabagheh3Amam, NewPerson("عمه امی", Gender.Female, AbiOmmi.Ommi));
            Add(repository, Tabagheh.Tabagheh3Amam, NewPerson("عموی امی", Gender.Male, AbiOmmi.Ommi));
            Add(repository, Tabagheh.Tabagheh3Amam, NewPerson("عمه ابوینی", Gender.Female, AbiOmmi.Abavaini));
            Add(repository, Tabagheh.Tabagheh3Akhval, NewPerson("دایی", Gender.Male, AbiOmmi.Abavaini));
            repository.Calc();
            // Husband 1/2 and dayi 1/3 leave 1/6 to the amam. A third of that (1/18) is split
            // equally between the Ommi aunt and uncle, 1/36 each, and the Abavaini aunt keeps 1/6
            // - 1/18 = 1/9.
            AssertShares(repository, 1, ("زوج", 1.0 / 2), ("دایی", 1.0 / 3), ("عمه امی", 1.0 / 36), ("عموی امی", 1.0 / 36), ("عمه ابوینی", 1.0 / 9));

            //the akhval alone: the Ommi one a sixth, the Abavaini one the rest, by farz and by rad
            repository = await NewCase(true);
            Add(repository, Tabagheh.Tabagheh3Akhval, NewPerson("دایی امی", Gender.Male, AbiOmmi.Ommi));
            Add(repository, Tabagheh.Tabagheh3Akhval, NewPerson("خاله ابوینی", Gender.Female, AbiOmmi.Abavaini));
            repository.Calc();
            AssertShares(repository, 1, ("دایی امی", 1.0 / 6), ("خاله ابوینی", 5.0 / 6));
        }

        [Fact]
        public async Task SpouseAlone_NoHeir_AndTheExceptionOfArticle936()
        {
            //a husband alone: half by farz and half by rad
            var repository = await NewCase(false, "زوج");
            repository.Calc();
            AssertShares(repository, 1, ("زوج", 1));

            //wives alone share a quarter, and the rest goes to the ruler
            repository = await NewCase(true, "زوجه ۱", "زوجه ۲");
            repository.Calc();
            // The shares add up to 1/4, not 1.
            AssertShares(repository, 1.0 / 4, ("زوجه ۱", 1.0 / 8), ("زوجه ۲", 1.0 / 8));
            // This id is written with Latin digits, unlike the others, and it is compared exactly.
            Assert.Contains(repository.ArticleLaws, articleLaw => articleLaw.Id == "ماده 949 و ماده 866 ق.م");

            //no heir at all
            repository = await NewCase(true);
            repository.Calc();
            Assert.Empty(repository.SahmolErthes);
            // With no heir, no share line is produced and only article 866 is listed.
            Assert.Equal("ماده ۸۶۶ ق.م", repository.ArticleLaws.Single().Id);

            //an Abi paternal uncle beside the son of a dead Abavaini one: the son takes all
            repository = await NewCase(true);
            Add(repository, Tabagheh.Tabagheh3Amam, NewPerson("عموی ابی", Gender.Male, AbiOmmi.Abi));
            Add(repository, Tabagheh.Tabagheh3Amam, NewPerson("عموی ابوینی", Gender.Male, AbiOmmi.Abavaini, false), NewPerson("پسرعموی ابوینی", Gender.Male, AbiOmmi.Abavaini));
            repository.Calc();
            // The Abi uncle is alive yet gets nothing.
            AssertShares(repository, 1, ("پسرعموی ابوینی", 1));
            Assert.Equal("ماده ۹۳۶ ق.م", repository.ArticleLaws.Single().Id);

            //beside a living mother the exception does not hold: she takes all
            repository.SetMother("مادر", true);
            repository.Calc();
            AssertShares(repository, 1, ("مادر", 1));
        }

        [Fact]
        public async Task Calc_RunsAfterThePageIsGoneAndNoneOfItsComponentsIsStillSubscribed()
        {
            var cut = Render<MainErthComponent>();
            await cut.InvokeAsync(() => Repository.LoadMovareth("samples/tabagheh1.json"));

            await DisposeComponentsAsync();

            // Private fields are read by name, so renaming the events in Repository breaks this
            // test.
            Assert.Null(typeof(Repository).GetField("Notify", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Repository));
            Assert.Single(((Delegate)typeof(Repository).GetField("InvalidateResult", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Repository)).GetInvocationList());
            // Calc must work while Notify has no subscriber.
            Repository.Calc();
            // The five heirs of the tabagheh1 sample.
            Assert.Equal(5, Repository.SahmolErthes.Count);
        }

        [Fact]
        public void Fraction_IsTheExactSmallFractionThatAShareStandsFor()
        {
            // 1 - 1/3 - 1/6 is not exactly 0.5 in double arithmetic, so the conversion must
            // tolerate rounding. 0 gives 0/1 and 1 gives 1/1.
            Assert.All(new[] { (5.0 / 24, 5L, 24L), (1 - 1.0 / 3 - 1.0 / 6, 1, 2), (13.0 / 72, 13, 72), (0, 0, 1), (1, 1, 1) },
                share => Assert.Equal((share.Item2, share.Item3), (new Fraction(share.Item1).Soorat, new Fraction(share.Item1).Makhraj)));
        }
    }
}
