/*
 * xUnit tests that build family trees through the repository's AddChild, RemoveChild and
 * SetAbiOmmi calls and check the ids, depths, classes, parent links and side values the repository
 * gives each node. Each test starts from a fresh SubscribedRepository and adds nodes root-first,
 * because a child can only be added under a node already in the tree.
 */
using System;
using System.Linq;
using ErthOnline.Models;
using Xunit;

namespace ErthOnline.Tests
{
    public class RepositoryTreeTests : ErthTestContext
    {
        [Fact]
        public void AddChild_GivesRootsAndChildrenTheirIdsDepthAndClass()
        {
            var repository = SubscribedRepository();
            var son = NewPerson("پسر", Gender.Male);
            var daughter = NewPerson("دختر", Gender.Female);
            var grandson = NewPerson("نوه", Gender.Male);
            var greatGrandson = NewPerson("نبیره", Gender.Male);
            // Passing null as the parent makes the person a root of the given class's tree, while
            // passing a person nests the new node under that person.
            repository.AddChild(null, son, Tabagheh.Tabagheh1Children);
            repository.AddChild(null, daughter, Tabagheh.Tabagheh1Children);
            repository.AddChild(son, NewPerson("نوه دختری", Gender.Female), Tabagheh.Tabagheh1Children);
            repository.AddChild(son, grandson, Tabagheh.Tabagheh1Children);
            repository.AddChild(grandson, greatGrandson, Tabagheh.Tabagheh1Children);
            repository.AddChild(null, NewPerson("جد", Gender.Male, AbiOmmi.Abi), Tabagheh.Tabagheh2Ajdad);
            repository.AddChild(null, NewPerson("برادر", Gender.Male, AbiOmmi.Abi), Tabagheh.Tabagheh2BS);
            repository.AddChild(null, NewPerson("عمو", Gender.Male, AbiOmmi.Abi), Tabagheh.Tabagheh3Amam);
            repository.AddChild(null, NewPerson("دایی", Gender.Male, AbiOmmi.Abi), Tabagheh.Tabagheh3Akhval);

            // The first root of the children class is expected to get id 100 and depth 1, and the
            // second root gets 101.
            Assert.Equal((100, 1, Tabagheh.Tabagheh1Children), (son.IdAuto, son.Darajeh, son.Tabagheh));
            Assert.Equal(101, daughter.IdAuto);
            // A child's id extends its parent's id by its position among siblings: the grandson is
            // the second child of son 100, so 100 becomes 1002 at depth 2, and his first child
            // becomes 10021 at depth 3.
            Assert.Equal((1002, 2, Tabagheh.Tabagheh1Children, son), (grandson.IdAuto, grandson.Darajeh, grandson.Tabagheh, grandson.ParentNode));
            Assert.Equal((10021, 3), (greatGrandson.IdAuto, greatGrandson.Darajeh));
            // Each other class's single root is expected at its own base: ancestors at 200,
            // siblings and paternal uncles both at 300, and maternal uncles at 400.
            Assert.Equal(new[] { 200, 300, 300, 400 }, new[] { repository.GetAjdad(), repository.GetBrothersAndSisters(), repository.GetAmam(), repository.GetAkhval() }.Select(tree => tree.Single().IdAuto));
            Assert.Equal(Tabagheh.Tabagheh3Akhval, repository.GetAkhval().Single().Tabagheh);
        }

        [Fact]
        public void AddChild_RefusesADuplicateGrandparentOrParentOfAGrandparent()
        {
            var repository = SubscribedRepository();
            var grandfather = NewPerson("جد پدری", Gender.Male, AbiOmmi.Abi);
            repository.AddChild(null, grandfather, Tabagheh.Tabagheh2Ajdad);
            // A second paternal root in the ancestors class is refused with a plain Exception
            // whose message contains the refused person's name.
            var refused = Assert.Throws<Exception>(() => repository.AddChild(null, NewPerson("جد پدری دوم", Gender.Male, AbiOmmi.Abi), Tabagheh.Tabagheh2Ajdad));
            Assert.Contains("(جد پدری دوم) قبلا اضافه شده است", refused.Message);
            // A maternal root is still accepted, so the duplicate check separates paternal and
            // maternal sides.
            repository.AddChild(null, NewPerson("جد مادری", Gender.Male, AbiOmmi.Ommi), Tabagheh.Tabagheh2Ajdad);
            repository.AddChild(grandfather, NewPerson("پدر جد", Gender.Male, AbiOmmi.Abi), Tabagheh.Tabagheh2Ajdad);
            // Under a grandparent, a second male is refused as a second father, while the female
            // added next is accepted as the mother.
            refused = Assert.Throws<Exception>(() => repository.AddChild(grandfather, NewPerson("پدر جد دوم", Gender.Male, AbiOmmi.Abi), Tabagheh.Tabagheh2Ajdad));
            Assert.Equal("پدر قبلا اضافه شده است", refused.Message);
            repository.AddChild(grandfather, NewPerson("مادر جد", Gender.Female, AbiOmmi.Abi), Tabagheh.Tabagheh2Ajdad);

            Assert.Equal(new[] { "جد پدری", "جد مادری" }, repository.GetAjdad().Select(p => p.FullName));
            Assert.Equal(new[] { "پدر جد", "مادر جد" }, grandfather.Children.Select(p => p.FullName));
            // The refused adds are expected to leave IsWorking false.
            Assert.False(repository.IsWorking);
        }

        [Fact]
        public void AddChild_AfterARemovalPutsANewChildUnderTheNodeItWasAddedTo()
        {
            var repository = SubscribedRepository();
            var son = NewPerson("پسر", Gender.Male);
            repository.AddChild(null, son, Tabagheh.Tabagheh1Children);
            foreach (var parent in new[] { null, son }) //Among the roots and among a node's children
            {
                var alef = NewPerson("الف", Gender.Male);
                var be = NewPerson("ب", Gender.Male);
                var jim = NewPerson("ج", Gender.Male);
                repository.AddChild(parent, alef, Tabagheh.Tabagheh1Children);
                repository.AddChild(parent, be, Tabagheh.Tabagheh1Children);
                // Removing the first sibling before adding a third checks that the new node and
                // its own child land in the right place, under jim and not under the remaining
                // sibling be.
                repository.RemoveChild(alef, Tabagheh.Tabagheh1Children);
                repository.AddChild(parent, jim, Tabagheh.Tabagheh1Children);
                repository.AddChild(jim, NewPerson("فرزند ج", Gender.Female), Tabagheh.Tabagheh1Children);

                Assert.Equal("فرزند ج", jim.Children.Single().FullName);
                // A node that was never given children is expected to have a null Children list,
                // not an empty one.
                Assert.Null(be.Children);
            }
        }

        [Fact]
        public void RemoveChild_RemovesANodeWithItsSubtree()
        {
            var repository = SubscribedRepository();
            var son = NewPerson("پسر", Gender.Male);
            var grandson = NewPerson("نوه", Gender.Male);
            repository.AddChild(null, son, Tabagheh.Tabagheh1Children);
            repository.AddChild(null, NewPerson("دختر", Gender.Female), Tabagheh.Tabagheh1Children);
            repository.AddChild(son, grandson, Tabagheh.Tabagheh1Children);
            repository.AddChild(grandson, NewPerson("نبیره", Gender.Female), Tabagheh.Tabagheh1Children);

            repository.RemoveChild(grandson, Tabagheh.Tabagheh1Children);
            // Removing the only child leaves the parent with an empty list, not null, which
            // differs from the never-parented case above.
            Assert.Empty(son.Children);
            repository.RemoveChild(son, Tabagheh.Tabagheh1Children);
            // Removing son also removes the grandson and great-grandson beneath him, so only the
            // daughter root remains.
            Assert.Equal("دختر", repository.GetChildren().Single().FullName);
        }

        [Fact]
        public void SetAbiOmmi_ReachesTheWholeTreeOfTheNode()
        {
            var repository = SubscribedRepository();
            var uncle = NewPerson("عمو", Gender.Male, AbiOmmi.Abi);
            var cousin = NewPerson("پسرعمو", Gender.Male, AbiOmmi.Abi);
            var cousinsChild = NewPerson("فرزند پسرعمو", Gender.Male, AbiOmmi.Abi);
            repository.AddChild(null, uncle, Tabagheh.Tabagheh3Amam);
            repository.AddChild(null, NewPerson("عمه", Gender.Female, AbiOmmi.Abavaini), Tabagheh.Tabagheh3Amam);
            repository.AddChild(uncle, cousin, Tabagheh.Tabagheh3Amam);
            repository.AddChild(uncle, NewPerson("دخترعمو", Gender.Female, AbiOmmi.Abi), Tabagheh.Tabagheh3Amam);
            repository.AddChild(cousin, cousinsChild, Tabagheh.Tabagheh3Amam);

            // The change is made on the deepest node, but the assertions expect it to reach the
            // whole tree under its root.
            repository.SetAbiOmmi(cousinsChild, AbiOmmi.Ommi);

            // Index 1 is the second child of the uncle, a sibling of the cousin, so the change
            // spreads across siblings as well as up and down the branch.
            Assert.All(new[] { uncle, cousin, cousinsChild, uncle.Children[1] }, p => Assert.Equal(AbiOmmi.Ommi, p.AbiOmmi));
            // The second root of the same class keeps its own value, so the change stays inside
            // the one tree that holds the node.
            Assert.Equal(AbiOmmi.Abavaini, repository.GetAmam()[1].AbiOmmi);
        }
    }
}
