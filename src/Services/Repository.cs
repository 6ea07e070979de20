/*
 * Keeps one inheritance case in memory for a Blazor UI: the deceased's name, MovarethGender and
 * MovarethTarakeh, the father and mother, a flat _hamsaran list, and five trees of relatives
 * (_children, _ajdad, _brothersAndSisters, _amam, _akhval) whose Person nodes link down through
 * Children and up through ParentNode. The editing methods change this model and raise
 * InvalidateResult, while NewFile, LoadMovareth and SaveAndDownload swap the whole model in or out
 * as a PersonVM through AutoMapper. Calc clears earlier results, tries one special case, prunes
 * the trees, then computes only the first group of heirs present, writing fractions of 1 into each
 * Person's SahmByFarz, SahmByGherabat, SahmByRad and SahmByNaghs. Each reasoning step appends a
 * cited article to ArticleLaws, and the final shares are copied into SahmolErthes. Notify tells
 * subscribers to reload after the lists have been replaced.
 */
#nullable enable
using AutoMapper;
using ErthOnline.Models;
using ErthOnline.Shared;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.JSInterop;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading.Tasks;

namespace ErthOnline.Services
{
    public class Repository : IRepository
    {
        /// <summary>
        /// Null means the parent has not been entered. SetFather and SetMother build these with the
        /// fixed IdAuto values 10 and 11. The calculations count a parent only when it is non-null
        /// and IsAlive.
        /// </summary>
        Person? _father;
        Person? _mother;
        /// <summary>
        /// Backing field for MovarethTarakeh. It is stored and saved with the case, but the share
        /// calculations work in fractions of 1 and never read it.
        /// </summary>
        decimal movarethTarakeh = 0;

        private IJSRuntime _jsRuntime;
        private readonly IMapper _mapper;
        private readonly HttpClient _http;

        /// <summary>
        /// True while an edit, load, save or tree dump runs. Each method that sets it resets it in
        /// a finally block, so an exception does not leave it set.
        /// </summary>
        public bool IsWorking { get; set; }

        /// <summary>
        /// Set by NewFile and by loading. It is passed to Notify subscribers and written into the
        /// saved PersonVM.
        /// </summary>
        public string? MovarethFullName { get; set; }

        /// <summary>
        /// Unlike the relative lists, this is flat: entries have no Children and get no IdAuto.
        /// When MovarethGender is false, the calculations read only index 0.
        /// </summary>
        List<Person> _hamsaran = new List<Person>();

        /// <summary>
        /// Filled by Calc in the order of its reasoning steps. An empty Id marks a heading line
        /// rather than a cited article. ClearResults empties it.
        /// </summary>
        public List<ArticleLaw> ArticleLaws { get; set; } = new List<ArticleLaw>();

        /// <summary>
        /// Each entry is an AutoMapper copy of a Person made after that person's shares are final.
        /// Values changed later on the Person are not reflected here.
        /// </summary>
        public List<SahmolErth> SahmolErthes { get; set; } = new List<SahmolErth>();

        public decimal MovarethTarakeh
        {
            get { return movarethTarakeh; }
            // Any change to the amount invalidates a shown result, even though the calculation
            // itself does not depend on the amount.
            set
            {
                movarethTarakeh = value;
                InvalidateResult();
            }
        }

        /// <summary>
        /// True selects the CalcErthByFarzOfZojat path, which splits the fixed fraction over every
        /// _hamsaran entry, and makes AddHamsar create Female entries. False selects the paths that
        /// use only the first entry.
        /// </summary>
        public bool MovarethGender
        {
            get { return movarethGender; }
            set
            {
                movarethGender = value;
                InvalidateResult();
            }
        }

        /// <summary>
        /// Returns the list object itself, so changes made through it skip InvalidateResult.
        /// RemoveAllHamsaran and loading replace the field, so a reference kept from an earlier
        /// call no longer reflects the model.
        /// </summary>
        public List<Person> Hamsaran()
        {
            return _hamsaran;
        }

        /// <summary>
        /// Awaited after LoadMovareth and NewFile. CleanAllTrees raises it without awaiting. The
        /// argument is MovarethFullName.
        /// </summary>
        public event Func<string, Task>? Notify;
        /// <summary>
        /// Raised by both LoadMovareth overloads to report success or failure with a ToastLevel.
        /// </summary>
        public event Action<string, ToastLevel>? NotifyOneMessage;
        public event Action InvalidateResult = delegate { }; //Raised without a null check, also while no result is shown

        /// <summary>
        /// The JS runtime is used only for the file download, the mapper for the PersonVM and
        /// SahmolErth conversions, and the HttpClient to fetch sample files by path.
        /// </summary>
        public Repository(IJSRuntime jsRuntime, IMapper mapper, HttpClient http)
        {
            _mapper = mapper;
            _jsRuntime = jsRuntime;
            _http = http;
            _children = new List<Person>();
        }

        /// <summary>
        /// Adds child either as a new root of the tree chosen by tabagheh (parentNode null) or
        /// under parentNode inside that same tree. On success it sets IdAuto, Darajeh, Tabagheh and
        /// ParentNode on child. Rule violations throw, and the exception reaches the caller.
        /// </summary>
        public void AddChild(Person? parentNode, Person child, Tabagheh tabagheh = Tabagheh.Tabagheh1Children)
        {
            IsWorking = true;
            // Raised before the change, so a result computed from the old tree is dropped even if
            // the add then fails.
            InvalidateResult(); //Reason: IsWorking spinner shows...

            try
            {
                // For a non-root child, this is overwritten below by the parent's Tabagheh.
                child.Tabagheh = tabagheh;

                if (parentNode == null) //بر روی دکمه های ارث پدر و مادر متوفا و سایر خویشاوندان کلیک کرده است
                {
                    // Roots always get Darajeh 1. CleanAllTrees and the special case for _amam in
                    // Calc count levels from this value.
                    child.Darajeh = 1;
                    switch (tabagheh)
                    {
                        case Tabagheh.Tabagheh1Children:
                            // With roots 100 and 101 already present, the new root gets 102. An
                            // empty list gives 100.
                            child.IdAuto = NextIdAuto(_children, 100); //Category Children: 100-199
                            _children.Add(child);
                            break;
                        case Tabagheh.Tabagheh2Ajdad:
                            //Check if child is exist in grandparents; return error
                            var duplicate = _ajdad.FirstOrDefault(p => p.AbiOmmi == child.AbiOmmi && p.Gender == child.Gender && p.Darajeh == 1);
                            // A second _ajdad root with the same AbiOmmi and Gender is refused.
                            // The exception is logged in the catch and rethrown to the caller.
                            if (duplicate != null)
                                throw new Exception("نسب تکراری:‌ (" + child.ToString() + ") قبلا اضافه شده است");

                            child.IdAuto = NextIdAuto(_ajdad, 200); //Category Grandparents: 200-299
                            _ajdad.Add(child);
                            break;
                        case Tabagheh.Tabagheh2BS:
                            child.IdAuto = NextIdAuto(_brothersAndSisters, 300); //Category BS: 300-399
                            _brothersAndSisters.Add(child);
                            break;
                        case Tabagheh.Tabagheh3Amam:
                            // _amam starts at 300 like _brothersAndSisters. The ids do not clash
                            // in lookups because FindPersonById searches only the list chosen by
                            // tabagheh.
                            child.IdAuto = NextIdAuto(_amam, 300); //Category Amam: 300-399
                            _amam.Add(child);
                            break;
                        case Tabagheh.Tabagheh3Akhval:
                            child.IdAuto = NextIdAuto(_akhval, 400); //Category Akhval: 400-499
                            _akhval.Add(child);
                            break;
                    }
                    // Returning inside try still runs the finally block, which clears IsWorking.
                    return;
                }

                Console.WriteLine($"Add {child.FullName} to {parentNode.FullName} with AutoId= {parentNode.IdAuto}");
                // The parent is searched only in the tree for tabagheh. If its IdAuto is not found
                // there, p stays null and the method returns without adding anything and without
                // an error.
                var root = GetChildrenByTabagheh(tabagheh);
                if (root == null)
                    return;

                var p = FindPersonById(parentNode.IdAuto, root);
                if (p != null) //Find parent node
                {
                    // Children is created lazily. After that, a node in _ajdad may hold only one
                    // child of each Gender; a second one throws with a message naming the father
                    // or mother.
                    if (p.Children == null)
                        p.Children = new List<Person>();

                    //Check if mother is exist in Ajdad; return error: مادر قبلا اضافه شده است -  پدر قبلا اضافه شده است
                    if (p.Tabagheh == Tabagheh.Tabagheh2Ajdad && p.Children != null && p.Children.Count(n => n.Gender == child.Gender) > 0) //پدر و مادر بزرگ
                        throw new Exception((child.Gender == Gender.Male ? "پدر" : "مادر") + " قبلا اضافه شده است");

                    child.ParentNode = p;
                    // Example: the first child of node 100 gets 1001 and the next 1002, while the
                    // first child of 1001 gets 10011. Each level therefore adds one digit to the
                    // id.
                    child.IdAuto = NextIdAuto(p.Children, p.IdAuto * 10 + 1);
                    // Darajeh is depth counted from the root at 1. The level-based pruning in
                    // CleanAllTrees depends on this.
                    child.Darajeh = p.Darajeh + 1;
                    // The child inherits the parent's Tabagheh rather than the argument, so a
                    // whole tree keeps one category.
                    child.Tabagheh = p.Tabagheh;
                    p.Children.Add(child);
                }
            }
            catch (Exception ex)
            {
                // The exception is logged and rethrown, unlike RemoveChild, so the caller can show
                // why the add was refused.
                Console.WriteLine(ex.ToString());
                throw;
            }
            finally
            {
                IsWorking = false;
            }
        }

        //The id after the highest of its siblings', so that a new node never takes the id of one still in its tree
        private static int NextIdAuto(List<Person> siblings, int firstId)
        {
            return siblings.Count == 0 ? firstId : siblings.Max(p => p.IdAuto) + 1;
        }

        /// <summary>
        /// Maps a single-flag Tabagheh to its root list. Tabagheh1Parents, Hamsar, combined flags
        /// and any other value give null, and callers then do nothing.
        /// </summary>
        private List<Person>? GetChildrenByTabagheh(Tabagheh tabagheh)
        {
            List<Person>? root = null;
            switch (tabagheh)
            {
                case Tabagheh.Tabagheh1Children:
                    root = _children;
                    break;
                case Tabagheh.Tabagheh2Ajdad:
                    root = _ajdad;
                    break;
                case Tabagheh.Tabagheh2BS:
                    root = _brothersAndSisters;
                    break;
                case Tabagheh.Tabagheh3Akhval:
                    root = _akhval;
                    break;
                case Tabagheh.Tabagheh3Amam:
                    root = _amam;
                    break;
                default:
                    Console.WriteLine("Error! not defiend Tabagheh!!");
                    break;
            }

            return root;
        }

        /// <summary>
        /// Root lists of the relative trees. Loading, NewFile and CleanAllTrees replace these list
        /// objects, so a list returned earlier by a Get method can go stale.
        /// </summary>
        List<Person> _children = new List<Person>();
        List<Person> _brothersAndSisters = new List<Person>();
        List<Person> _ajdad = new List<Person>();
        List<Person> _amam = new List<Person>();
        List<Person> _akhval = new List<Person>();
        /// <summary>
        /// Backing field for MovarethGender. The default true makes AddHamsar create Female entries
        /// until NewFile or a load sets the value.
        /// </summary>
        bool movarethGender = true; //Male = true

        /// <summary>
        /// Returns the live list, not a copy.
        /// </summary>
        public List<Person> GetChildren()
        {
            return _children;
        }

        /// <summary>
        /// Removes child and its subtree from the tree for tabagheh. The default Tabagheh1Parents
        /// maps to no list in GetChildrenByTabagheh, so nothing is removed unless the caller passes
        /// the tree's category.
        /// </summary>
        public void RemoveChild(Person child, Tabagheh tabagheh = Tabagheh.Tabagheh1Parents)
        {
            IsWorking = true;
            InvalidateResult(); //Reason: IsWorking spinner shows...

            try
            {
                var root = GetChildrenByTabagheh(tabagheh);
                if (root == null)
                    return;

                // A null ParentNode marks a root. A root is removed straight from the category
                // list, and its descendants go with it.
                if (child.ParentNode == null)
                {
                    root.Remove(child);
                }
                else
                {
                    // For an inner node, descendants are handled first, then the node is taken out
                    // of its parent's Children list.
                    RemoveAllChildrenOfAPerson(child);
                    child.ParentNode.Children.Remove(child);
                }
            }
            catch (Exception ex)
            {
                // Errors are only logged here, so the caller sees no failure.
                Console.WriteLine(ex.ToString());
            }
            finally
            {
                IsWorking = false;
            }
        }

        /// <summary>
        /// Depth-first search that checks a node's descendants before the node itself and returns
        /// the first match. It returns null when no node carries idAuto.
        /// </summary>
        Person? FindPersonById(int idAuto, List<Person> children)
        {
            foreach (var person in children)
            {
                if (person.Children != null)
                {
                    var temp = FindPersonById(idAuto, person.Children);
                    if (temp != null)
                        return temp;
                }

                if (person.IdAuto == idAuto)
                    return person;
            }
            return null;
        }

        /// <summary>
        /// Works depth-first: a child's own subtree is handled before that child is taken out of
        /// its parent's list.
        /// </summary>
        private void RemoveAllChildrenOfAPerson(Person person)
        {
            if (person.Children == null)
                return;
            for (int i = 0; i < person.Children.Count; i++)
            {
                RemoveAllChildrenOfAPerson(person.Children[i]);
                person.Children?.Remove(person.Children[i]);
            }
        }

        /// <summary>
        /// Writes every person in _children and their descendants to the console with FullName and
        /// IdAuto, depth-first.
        /// </summary>
        void ShowAllChildren()
        {
            foreach (var dsce in _children)
            {
                Console.WriteLine($"{dsce.FullName} with AutoId={dsce.IdAuto}");
                if (dsce.Children != null)
                    ShowChildrenOf(dsce.Children);
            }
        }

        /// <summary>
        /// Recursive part of the console dump. Each nested call sets IsWorking and clears it again
        /// in its finally block.
        /// </summary>
        private void ShowChildrenOf(List<Person> children)
        {
            IsWorking = true;

            try
            {
                foreach (var dsce in children)
                {
                    Console.WriteLine($"{dsce.FullName} with AutoId={dsce.IdAuto}");
                    if (dsce.Children != null)
                        ShowChildrenOf(dsce.Children);
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
            }
            finally
            {
                IsWorking = false;
            }
        }

        public Person? GetFather()
        {
            return _father;
        }

        /// <summary>
        /// Replaces any earlier father object, so a father's earlier share values are dropped with
        /// it. AbiOmmi is fixed to Abavaini and Darajeh to 1.
        /// </summary>
        public void SetFather(string fullName, bool isAlive)
        {
            _father = new Person
            {
                IdAuto = 10,
                FullName = fullName,
                Tabagheh = Tabagheh.Tabagheh1Parents,
                Darajeh = 1,
                AbiOmmi = AbiOmmi.Abavaini,
                IsAlive = isAlive,
                Gender = Gender.Male,
                ParentNode = null
            };

            InvalidateResult();
        }

        public Person? GetMother()
        {
            return _mother;
        }
        /// <summary>
        /// Same as SetFather but with IdAuto 11 and Gender Female.
        /// </summary>
        public void SetMother(string fullName, bool isAlive)
        {
            _mother = new Person
            {
                IdAuto = 11,
                FullName = fullName,
                Tabagheh = Tabagheh.Tabagheh1Parents,
                Darajeh = 1,
                AbiOmmi = AbiOmmi.Abavaini,
                IsAlive = isAlive,
                Gender = Gender.Female,
                ParentNode = null
            };

            InvalidateResult();
        }

        /// <summary>
        /// Clearing the field is enough, because every calculation checks for null before using
        /// _father.
        /// </summary>
        public void RemoveFather()
        {
            _father = null;

            InvalidateResult();
        }

        public void RemoveMother()
        {
            _mother = null;

            InvalidateResult();
        }

        public List<Person> GetBrothersAndSisters()
        {
            return _brothersAndSisters;
        }

        public List<Person> GetAjdad()
        {
            return _ajdad;
        }

        /// <summary>
        /// Applies abiOmmi to person and then to the whole tree the person belongs to. Example:
        /// setting it on a grandchild changes the grandchild's root and every node under that root,
        /// so all nodes of one tree share one AbiOmmi.
        /// </summary>
        public void SetAbiOmmi(Person person, AbiOmmi abiOmmi)
        {
            person.AbiOmmi = abiOmmi;
            SetAbiOmmiForAllSameTreeNodes(person, abiOmmi);
        }

        /// <summary>
        /// Climbs ParentNode links to the root. It relies on ParentNode being set, which AddChild
        /// does on insert and SetAnyChildParent restores after a load.
        /// </summary>
        private void SetAbiOmmiForAllSameTreeNodes(Person person, AbiOmmi abiOmmi) //بدو امر ریشه یابی کن بعد تمام ابناء
        {
            var root = person;
            while (root.ParentNode != null)
                root = root.ParentNode;

            root.AbiOmmi = abiOmmi;

            SetAbiOmmiForAllChildrenOf(root, abiOmmi);
        }

        /// <summary>
        /// Recurses through Children, setting abiOmmi on every descendant of person but not on
        /// person itself.
        /// </summary>
        private void SetAbiOmmiForAllChildrenOf(Person person, AbiOmmi abiOmmi)
        {
            if (person.Children != null)
            {
                foreach (var child in person.Children)
                {
                    child.AbiOmmi = abiOmmi;
                    SetAbiOmmiForAllChildrenOf(child, abiOmmi);
                }
            }
        }

        /// <summary>
        /// Sets abiOmmi on each ancestor of person, walking ParentNode links up to the root.
        /// </summary>
        private void SetAbiOmmiForAllParentsOf(Person person, AbiOmmi abiOmmi)
        {
            if (person.ParentNode == null)
                return;
            person.ParentNode.AbiOmmi = abiOmmi;
            SetAbiOmmiForAllParentsOf(person.ParentNode, abiOmmi);
        }

        public List<Person> GetAmam()
        {
            return _amam;
        }

        public List<Person> GetAkhval()
        {
            return _akhval;
        }

        /// <summary>
        /// Copies the whole model into a PersonVM and triggers a browser download. Failures are
        /// only written to the console, with no toast.
        /// </summary>
        public async Task SaveAndDownload()
        {
            IsWorking = true;

            try
            {

                // The deceased is written with IsAlive false. The trees go through AutoMapper as
                // they are, including any pruning done by an earlier Calc.
                var person = new PersonVM
                {
                    FullName = MovarethFullName,
                    Gender = MovarethGender ? Gender.Male : Gender.Female,
                    IsAlive = false,
                    Ajdad = _mapper.Map<List<PersonVM>>(_ajdad),
                    Akhval = _mapper.Map<List<PersonVM>>(_akhval),
                    Amam = _mapper.Map<List<PersonVM>>(_amam),
                    BrothersAndSisters = _mapper.Map<List<PersonVM>>(_brothersAndSisters),
                    Children = _mapper.Map<List<PersonVM>>(_children),
                    Father = _mapper.Map<PersonVM>(_father),
                    Mother = _mapper.Map<PersonVM>(_mother),
                    Hamsaran = _mapper.Map<List<PersonVM>>(_hamsaran),
                    Tarakeh = MovarethTarakeh
                };

                await SaveLoadJsonFile.Download(_jsRuntime, person);
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
            }
            finally
            {
                IsWorking = false;
            }


        }

        /// <summary>
        /// Fetches a JSON PersonVM with HttpClient from strFileName and loads it. A failed request,
        /// bad JSON or a null body ends in the catch with the error toast.
        /// </summary>
        public async Task LoadMovareth(string strFileName)
        {
            IsWorking = true;

            try
            {
                var sample = await _http.GetFromJsonAsync<PersonVM>(strFileName);
                // FillFieldsAfterLoadFile is awaited before the success toast, so the toast
                // appears only after the model and the Notify subscribers are updated.
                await FillFieldsAfterLoadFile(sample);
                NotifyOneMessage("با موفقیت بارگذاری شد", ToastLevel.Success);
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
                NotifyOneMessage("خطا در خواندن فایل نمونه", ToastLevel.Error);
            }
            finally
            {
                IsWorking = false;
            }
        }

        /// <summary>
        /// Loads a PersonVM from a browser file through SaveLoadJsonFile.Upload. A null file does
        /// nothing and raises no toast.
        /// </summary>
        public async Task LoadMovareth(IBrowserFile? file)
        {
            IsWorking = true;

            try
            {

                PersonVM? movarethLoadedFromFile = null;

                if (file != null)
                {
                    var uploadResult = await SaveLoadJsonFile.Upload(file);
                    // The upload reports failure through Success and Message rather than by
                    // throwing. The message is shown either way.
                    if (uploadResult.Success)
                    {
                        movarethLoadedFromFile = uploadResult.Result;
                        NotifyOneMessage(uploadResult.Message, ToastLevel.Success);
                    }
                    else
                    {
                        NotifyOneMessage(uploadResult.Message, ToastLevel.Error);
                        // Returning here still runs the finally block, and the current model stays
                        // unchanged.
                        return;
                    }

                    await FillFieldsAfterLoadFile(movarethLoadedFromFile);
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
                NotifyOneMessage("خطا در خواندن فایل", ToastLevel.Error);
            }
            finally
            {
                IsWorking = false;
            }
        }

        /// <summary>
        /// Replaces the whole model with the content of movareth. The Movareth property setters
        /// each raise InvalidateResult.
        /// </summary>
        private async Task FillFieldsAfterLoadFile(PersonVM movareth)
        {
            MovarethFullName = movareth.FullName;
            MovarethGender = (movareth.Gender == Gender.Male);
            MovarethTarakeh = movareth.Tarakeh;

            // The mapped Person trees come back without parent links, so SetAnyChildParent
            // rebuilds ParentNode for each tree. RemoveChild and SetAbiOmmi depend on those links.
            _children = _mapper.Map<List<Person>>(movareth.Children);
            SetAnyChildParent(_children);

            _ajdad = _mapper.Map<List<Person>>(movareth.Ajdad);
            SetAnyChildParent(_ajdad);

            _brothersAndSisters = _mapper.Map<List<Person>>(movareth.BrothersAndSisters);
            SetAnyChildParent(_brothersAndSisters);

            _amam = _mapper.Map<List<Person>>(movareth.Amam);
            SetAnyChildParent(_amam);

            _akhval = _mapper.Map<List<Person>>(movareth.Akhval);
            SetAnyChildParent(_akhval);

            // _hamsaran, _father and _mother are single-level, so they need no ParentNode rebuild.
            _hamsaran = _mapper.Map<List<Person>>(movareth.Hamsaran);

            _father = _mapper.Map<Person>(movareth.Father);
            _mother = _mapper.Map<Person>(movareth.Mother);

            if (Notify != null)
                await Notify.Invoke(MovarethFullName); //To load tree.razor which is being open 

            // ClearResults resets the shares on the newly loaded persons, so any share values read
            // from the file are discarded.
            SahmolErthes.Clear();
            ArticleLaws.Clear();
            ClearResults();
        }

        /// <summary>
        /// Sets ParentNode on every node: roots get null, and each deeper node gets the person
        /// whose Children list holds it.
        /// </summary>
        private void SetAnyChildParent(List<Person> people, Person? parent = null)
        {
            foreach (var person in people)
            {
                person.ParentNode = parent;
                if (person.Children != null)
                    SetAnyChildParent(person.Children, person);
            }
        }

        /// <summary>
        /// Starts an empty case with the name, gender and amount from movareth. The parents,
        /// _hamsaran and all five trees are replaced by empty values.
        /// </summary>
        public async Task NewFile(NewMovarethVM movareth)
        {
            IsWorking = true;

            try
            {

                // Runs before the lists are replaced, so it clears the result lists and the shares
                // of the old persons.
                ClearResults();

                MovarethFullName = movareth.FullName;

                MovarethGender = movareth.Gender;

                MovarethTarakeh = movareth.Tarakeh;

                _children = new List<Person>();

                _ajdad = new List<Person>();

                _brothersAndSisters = new List<Person>();

                _amam = new List<Person>();

                _akhval = new List<Person>();

                _hamsaran = new List<Person>();

                _father = null;

                _mother = null;


                if (Notify != null)
                    await Notify.Invoke(MovarethFullName); //To load tree.razor which is being open 
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
            }
            finally
            {
                IsWorking = false;
            }
        }

        /// <summary>
        /// Empties both result lists and resets shares through ClearSahms. ClearAllSahmsOfATree
        /// touches only the persons directly in a list, not their Children; deeper nodes get their
        /// values overwritten by the share calculations.
        /// </summary>
        private void ClearResults()
        {
            ArticleLaws.Clear();
            SahmolErthes.Clear();

            ClearAllSahmsOfATree(_hamsaran);
            ClearAllSahmsOfATree(_children);
            if (_father != null)
                _father.ClearSahms();
            if (_mother != null)
                _mother.ClearSahms();
            ClearAllSahmsOfATree(_ajdad);
            ClearAllSahmsOfATree(_brothersAndSisters);
            ClearAllSahmsOfATree(_akhval);
            ClearAllSahmsOfATree(_amam);
        }

        private void ClearAllSahmsOfATree(List<Person>? people)
        {
            if (people != null)
                foreach (var person in people)
                {
                    person.ClearSahms();
                }
        }

        /// <summary>
        /// Computes the shares for the current model. Results go into the Sahm fields of each
        /// Person, into ArticleLaws and into SahmolErthes. Calc also prunes the stored trees, so
        /// pruned relatives stay removed from the model after it runs.
        /// </summary>
        public void Calc()
        {
            // Clearing first keeps a repeated Calc from appending to the previous lists.
            ClearResults();

            // When the special case applies, its result is already complete, and the trees are not
            // pruned.
            if (EstesnaAmooAbiPesarAmooAbavaini())
                return;

            // CleanAllTrees replaces the lists before they are counted. A list is non-empty
            // afterwards only if it holds a living person somewhere in its tree.
            CleanAllTrees();

            // Tabagheh is used as a bit-flag enum. A parent adds the Tabagheh1Parents flag only
            // when alive, while each tree adds its flag when it still holds anyone after pruning.
            Tabagheh existTabaghes = Tabagheh.Unknown;
            if (_father?.IsAlive == true || _mother?.IsAlive == true)
                existTabaghes = Tabagheh.Tabagheh1Parents;
            if (_children.Count > 0)
                existTabaghes |= Tabagheh.Tabagheh1Children;
            if (_ajdad.Count > 0)
                existTabaghes |= Tabagheh.Tabagheh2Ajdad;
            if (_brothersAndSisters.Count > 0)
                existTabaghes |= Tabagheh.Tabagheh2BS;
            if (_amam.Count > 0)
                existTabaghes |= Tabagheh.Tabagheh3Amam;
            if (_akhval.Count > 0)
                existTabaghes |= Tabagheh.Tabagheh3Akhval;


            //شرح ماده ۸۵۷
            if ((existTabaghes & Tabagheh.Tabagheh1Children) == Tabagheh.Tabagheh1Children ||
                (existTabaghes & Tabagheh.Tabagheh1Parents) == Tabagheh.Tabagheh1Parents)
            {
                // Only the first group present is computed, and later groups are ignored. Example:
                // with a living mother and living brothers, the brothers get no share and are used
                // only by MotherHaveHajeb.
                Console.WriteLine($"محاسبه ارث طبقه اول");
                CalcErthTabagheh1();
            }
            else if ((existTabaghes & Tabagheh.Tabagheh2Ajdad) == Tabagheh.Tabagheh2Ajdad ||
                (existTabaghes & Tabagheh.Tabagheh2BS) == Tabagheh.Tabagheh2BS)
            {
                Console.WriteLine($"محاسبه ارث طبقه دوم");
                CalcErthTabagheh2();
            }
            else if ((existTabaghes & Tabagheh.Tabagheh3Akhval) == Tabagheh.Tabagheh3Akhval ||
                (existTabaghes & Tabagheh.Tabagheh3Amam) == Tabagheh.Tabagheh3Amam)
            {
                Console.WriteLine($"محاسبه ارث طبقه سوم");
                CalcErthTabagheh3();
            }
            else if (!CalcErthAloneHamsaran())
            {
                // Reached only when no tree holds a living person, no parent is alive and
                // _hamsaran is empty.
                AddToArticleLaws("ماده ۸۶۶ ق.م", "مورث وارثی ندارد تمامی ترکه در حکم مال اشخاص بلاوارث بوده و راجع به حاکم است");
            }
        }

        /// <summary>
        /// Returns true, with the result already written, only when no parent is alive, _hamsaran
        /// is empty, none of _children, _brothersAndSisters, _ajdad or _akhval holds a living
        /// person, and _amam matches the pattern checked by IsAmooAbiAndPesarAmooAbavainiAreAlone.
        /// </summary>
        private bool EstesnaAmooAbiPesarAmooAbavaini()
        {
            // Any entry in _hamsaran rules the special case out, whatever the other relatives.
            if (_hamsaran.Count() != 0) //زوجه یا زوج ندارند
                return false;
            if (_father != null && _father.IsAlive)
                return false;
            if (_mother != null && _mother.IsAlive)
                return false;

            if (HasAtLeastOneAliveHeir(_children))
                return false;
            if (HasAtLeastOneAliveHeir(_brothersAndSisters))
                return false;
            if (HasAtLeastOneAliveHeir(_ajdad))
                return false;
            if (HasAtLeastOneAliveHeir(_akhval))
                return false;

            if (IsAmooAbiAndPesarAmooAbavainiAreAlone())
                return true;

            return false;
        }

        /// <summary>
        /// Matches exactly two living candidates from AllAliveAmam. One must be a Male Abi at
        /// Darajeh 1 and the other a Male Abavaini at Darajeh 2. Any third living candidate, or a
        /// Female or Neutral one, makes it return false.
        /// </summary>
        private bool IsAmooAbiAndPesarAmooAbavainiAreAlone()
        {
            var allAmam = AllAliveAmam();

            if (allAmam.Count() != 2)
                return false;
            if (allAmam.Count(p => p.Darajeh == 1 && p.AbiOmmi == AbiOmmi.Abi && p.Gender == Gender.Male) != 1)
                return false;
            var pesaramoo = allAmam.Where(p => p.Darajeh == 2 && p.AbiOmmi == AbiOmmi.Abavaini && p.Gender == Gender.Male);
            if (pesaramoo.Count() != 1)
                return false;

            AddToArticleLaws("ماده ۹۳۶ ق.م", "هرگاه خویشاوندان مورث منحصر به یک پسر عموی ابوینی و یک عموی ابی باشند پسر عموی ابوینی وارث کل ترکه بوده و عموی ابی از ارث محروم است");
            // The Darajeh 2 person receives the whole (1) as SahmByGherabat and is the only entry
            // in SahmolErthes. The Darajeh 1 person gets nothing and is not listed.
            pesaramoo.First().SahmByGherabat = 1;
            SahmolErthes.Add(_mapper.Map<SahmolErth>(pesaramoo.First()));

            return true;
        }

        /// <summary>
        /// Collects the living roots of _amam plus the living direct children of dead roots.
        /// Children of a living root and deeper levels are not examined.
        /// </summary>
        private List<Person> AllAliveAmam()
        {
            List<Person> allAmam = new();
            if (_amam == null)
                return allAmam;

            foreach (var amam in _amam)
            {
                if (amam.IsAlive)
                    allAmam.Add(amam);
                else if (amam.Children != null)
                {
                    foreach (var child in amam.Children)
                    {
                        if (child.IsAlive)
                            allAmam.Add(child);
                    }
                }
            }

            return allAmam;
        }

        /// <summary>
        /// Depth-first search that returns true on the first living person found anywhere in the
        /// tree.
        /// </summary>
        private bool HasAtLeastOneAliveHeir(List<Person> tree)
        {
            foreach (var person in tree)
            {
                if (person.IsAlive)
                    return true;
                if (person.Children != null && HasAtLeastOneAliveHeir(person.Children))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Returns true when it has computed shares for _hamsaran, and false when the list is
        /// empty, so Calc can fall through to the final article.
        /// </summary>
        private bool CalcErthAloneHamsaran()
        {

            if (_hamsaran.Count > 0)
            {
                if (MovarethGender)
                {
                    AddToArticleLaws("", "محاسبه ارث زوج(زوجات) تنها:");
                    CalcErthAloneZojat();
                }
                else
                {
                    AddToArticleLaws("", "محاسبه ارث زوج تنها:");
                    CalcErthAloneShohar();
                }
                return true;
            }
            else
            {
                return false;
            }
        }

        private void AddToArticleLaws(string id, string text)
        {
            ArticleLaws.Add(new ArticleLaw
            {
                Id = id,
                Text = text
            });
        }

        /// <summary>
        /// Only _hamsaran[0] is used. Its SahmByFarz of 0.5 plus SahmByRad of 0.5 gives the whole;
        /// any other entries keep no share.
        /// </summary>
        private void CalcErthAloneShohar()
        {
            AddToArticleLaws("ماده ۹۱۳ ق.م", "به خاطر فقدان فرزند فرض زوج نصف ترکه است");
            AddToArticleLaws("ماده ۹۱۳ ق.م", "یک دوم باقیمانده ترکه به خاطر فقدان وراث طبقات سه گانه به زوج رد می شود");

            _hamsaran[0].SahmByFarz = 0.5;
            _hamsaran[0].SahmByRad = 0.5;
            _hamsaran[0].Tabagheh = Tabagheh.Hamsar;
            CreateSahmolErthes(Tabagheh.Hamsar);
        }

        /// <summary>
        /// The fixed 0.25 is split equally, so three entries get 1/12 each. The other 0.75 is
        /// assigned to no person and appears only as an ArticleLaws text.
        /// </summary>
        private void CalcErthAloneZojat()
        {
            AddToArticleLaws("ماده ۹۱۳ ق.م", "به خاطر فقدان فرزند فرض زوجه یا زوجه‌ها یک چهارم ترکه است");
            AddToArticleLaws("ماده 949 و ماده 866 ق.م", "سه چهارم باقیمانده ترکه متوفی راجع به حاکم است");

            // The count is at least 1 here, because CalcErthAloneHamsaran calls this only for a
            // non-empty list.
            double sahm = 0.25 / _hamsaran.Count;
            for (int i = 0; i < _hamsaran.Count; i++)
            {
                _hamsaran[i].SahmByFarz = sahm;
                _hamsaran[i].Tabagheh = Tabagheh.Hamsar;
            }

            CreateSahmolErthes(Tabagheh.Hamsar);
        }

        #region Calc_Tabagheh_1

        /// <summary>
        /// Computes the fixed shares of the parents and _hamsaran first, then gives the rest either
        /// to daughters through fixed shares with rad or naghs, or to the children through
        /// CalcErthByGherabat. With no children, the rest goes to the living father or mother.
        /// </summary>
        private void CalcErthTabagheh1()
        {
            AddToArticleLaws("", "محاسبه ارث طبقه اول:");

            // Counts the pruned roots. A dead child kept for living descendants counts, so
            // grandchildren make haveChildren true.
            var haveChildren = _children?.Count > 0;
            var isFatherAlive = _father != null && _father.IsAlive;
            var isMotherAlive = _mother != null && _mother.IsAlive;

            // The mother goes first because the father's remainder further down reads
            // _mother.SahmByFarz. All fixed shares must be set before the children's remainder is
            // computed.
            if (isMotherAlive)
                CalcErthByFarzOfMother(haveChildren, isFatherAlive);

            if (isFatherAlive)
                CalcErthByFarzOfFather(haveChildren);


            if (_hamsaran.Count > 0)
            {
                if (MovarethGender)
                    CalcErthByFarzOfZojat(haveChildren);
                else
                    CalcErthByFarzOfZoj(haveChildren);
            }

            if (haveChildren)
            {
                // Checks only the roots of _children. Daughters with sons of their own still take
                // this branch.
                if (AllChildrenAreFemale())
                {
                    AddToArticleLaws("ماده ۸۹۹ و ۹۰۲ ق.م", "فرزندان درجه یک متوفی منحصر به اناث می باشند بنابراین فرض برند");
                    CalcErthByFarzOfChildren();

                    CalcNaghsOrRadForTabagheh1(_hamsaran.Count > 0, isFatherAlive, isMotherAlive);
                }
                else
                {
                    AddToArticleLaws("ماد ۹۰۷ و ۹۱۱ ق.م", "باقیمانده ترکه به قرابت و بر اساس قاعده ذکور دو برابر اناث بین فرزندان و یا به نیابت از آنها بین نوه ها تقسیم می شود");
                    // Example: _hamsaran with one entry (1/8), father 1/6 and mother 1/6 sum to
                    // about 0.4583. A son and a daughter then share about 0.5417, the daughter
                    // about 0.1806 and the son about 0.3611.
                    var sumSahmeFarzha = SumOfFarzhaTabagheh1(_hamsaran.Count > 0, isFatherAlive, isMotherAlive);
                    CalcErthByGherabat(_children, 1 - sumSahmeFarzha); //باقیمانده از سهم فروض اولیه به فرزندان می رسد - پس یک منهای نتیجه کل فرض ها
                }

            }
            else if (isFatherAlive) //مورث فرزند و نوه نزول بالاتر ندارد و پدرش زنده است
            {
                AddToArticleLaws("ماده ۹۰۶ ق.م", "به خاطر فقدان فرزند یا نوه پدر  مابقی ترکه را پس از کسر احتمالی فروض همسران و مادر به قرابت می برد");
                double sahmMadar = 0;
                if (_mother != null && _mother.IsAlive)
                    sahmMadar = _mother.SahmByFarz;
                // Here the father's SahmByFarz is 0, and he takes the rest as SahmByGherabat.
                // Example: a husband 1/2 and a mother 1/3 leave 1/6; with MotherHaveHajeb true,
                // the mother's 1/6 leaves him 1/3.
                _father.SahmByGherabat = 1 - (_hamsaran.Sum(p => p.SahmByFarz) + sahmMadar); //باقیمانده از سهم فروض همسران و مادر به پدر می رسد
            }
            else if (isMotherAlive)
            {
                if (_hamsaran.Count == 0)
                {
                    AddToArticleLaws("ماده ۹۰۵ ق.م", "باقیمانده ترکه به مادر رد می شود");
                }
                else if (MovarethGender)
                {
                    AddToArticleLaws("ماده ۹۰۶ ق.م", "چون زوجه از رد محروم است باقیمانده سهام به مادر رد می شود");
                }
                else
                {
                    AddToArticleLaws("ماده ۹۰۵ ق.م", "با وجود وراث دیگر-در اینجا مادر- زوج از رد محروم است. باقیمانده ترکه به مادر رد می شود");
                }

                // Example: with no father, the mother's fixed 1/3 and one entry in _hamsaran at
                // 1/4 leave her 5/12 as SahmByRad, for a total of 3/4.
                _mother.SahmByRad = 1 - (_hamsaran.Sum(h => h.SahmByFarz) + _mother.SahmByFarz); //باقیمانده به مادر رد می شود
            }

            // Runs last, so the copies in SahmolErthes carry the final values.
            CreateSahmolErthes(Tabagheh.Tabagheh1Children | Tabagheh.Tabagheh1Parents | Tabagheh.Hamsar);
        }

        /// <summary>
        /// ماده ۹۰۷ و ۹۱۱ ق.م
        /// </summary>
        private void CalcErthByGherabat(List<Person>? people, double sahm)
        {
            if (people == null)
                return;

            int sCnt = people.Count(p => p.Gender == Gender.Female);
            int nCnt = people.Count(p => p.Gender == Gender.Neutral);
            int mCnt = people.Count(p => p.Gender == Gender.Male);
            // Weights are doubled (2, 3, 4) to stay in integers, and sahm is doubled below to
            // match.
            int sahamCentum = (sCnt * 2) + (nCnt * 3) + (mCnt * 4);

            // Zero when no person has one of the three genders, for example an empty list. It
            // returns before dividing.
            if (sahamCentum == 0)
                return;

            double singleSaham = (sahm * 2) / sahamCentum;

            foreach (var person in people)
            {
                double sahamePerson = singleSaham;
                if (person.Gender == Gender.Male)
                    sahamePerson = singleSaham * 2;
                else if (person.Gender == Gender.Neutral)
                    sahamePerson = singleSaham * 1.5;
                person.SahmByGherabat = sahamePerson;

                // Living persons pass their share down too, but AddSahmolErthesOfATree reports
                // only the living person nearest the root on each path.
                CalcErthByGherabat(person.Children, sahamePerson);
            }
        }

        /// <summary>
        /// Sum of the fixed shares of _hamsaran and the living parents, used as the part the
        /// children do not get by gherabat.
        /// </summary>
        private double SumOfFarzhaTabagheh1(bool haveHamsar, bool isFatherAlive, bool isMotherAlive)
        {
            var sumSahm = 0.0;
            if (haveHamsar)
                foreach (var hamsar in _hamsaran)
                {
                    sumSahm += hamsar.SahmByFarz;
                }
            if (isFatherAlive)
                sumSahm += _father.SahmByFarz;
            if (isMotherAlive)
                sumSahm += _mother.SahmByFarz;

            return sumSahm;
        }

        /// <summary>
        /// ماده ۹۰۵ و ۹۱۴ ق.م
        /// </summary>
        private void CalcNaghsOrRadForTabagheh1(bool haveHamsar, bool isFatherAlive, bool isMotherAlive)
        {
            double sumeFarzha = 0, sahmHamsaran = 0;
            if (haveHamsar)
                foreach (var hamsar in _hamsaran)
                {
                    sahmHamsaran += hamsar.SahmByFarz;
                }
            // The share of _hamsaran is kept apart because it is included in the total but
            // excluded from the rad split below.
            sumeFarzha += sahmHamsaran;

            if (isFatherAlive)
                sumeFarzha += _father.SahmByFarz;
            if (isMotherAlive)
                sumeFarzha += _mother.SahmByFarz;
            foreach (var child in _children)
                sumeFarzha += child.SahmByFarz;

            Console.WriteLine($"جمع فروض: {sumeFarzha}");

            var remain = 1 - sumeFarzha;

            // Example: a husband 1/4, father 1/6, mother 1/6 and two daughters at 2/3 sum to 1.25.
            // Each daughter then gets SahmByNaghs 0.125.
            if (remain < 0)
            {
                AddToArticleLaws("ماده ۹۱۴ ق.م", "جمع فرضها بیش از یک است و نقص ترکه تنها بر دختر یا دخترها به طور مساوی یا بین فرزندان آنها به قاعده ذکور دو برابر اناث اعمال خواهد شد");
                AddNaghsOrRadEqual(_children, remain);
            }
            else if (remain > 0)
            {
                AddToArticleLaws("ماده ۹۰۵ ق.م", "جمع فرضها کمتر از یک است بنابراین باقیمانده ترکه بین پدر و مادر در صورت زنده بودن و دختر یا دختران به نسبت فرض رد می شود");
                //بقیه به پدر و مادر به نسبت سهم فرضشان رد می شود
                sumeFarzha -= sahmHamsaran;
                // The total now excludes _hamsaran. Example: a mother 1/6 and one daughter 1/2
                // leave 1/3; the mother gets (1/3)(1/6)/(2/3) = 1/12 by rad, and the daughter gets
                // the remaining 1/4.
                var sahmMotherRad = 0.0;
                if (isMotherAlive)
                {
                    sahmMotherRad = remain * _mother.SahmByFarz / sumeFarzha;
                    _mother.SahmByRad = sahmMotherRad;
                }
                var sahmFatherRad = 0.0;
                if (isFatherAlive)
                {
                    sahmFatherRad = remain * _father.SahmByFarz / sumeFarzha;
                    _father.SahmByRad = sahmFatherRad;
                }

                // A remain of exactly 0 takes neither branch, so nobody gets rad or naghs.
                AddNaghsOrRadEqual(_children, remain - sahmMotherRad - sahmFatherRad);
            }
        }

        /// <summary>
        /// Splits radOrNaghs equally per head. A negative amount is stored as a positive
        /// SahmByNaghs, since the negated single share is positive, and a positive amount as
        /// SahmByRad. Each person's single share is then passed to their descendants with the
        /// weighted split.
        /// </summary>
        private void AddNaghsOrRadEqual(List<Person>? people, double radOrNaghs) //0 < then Naghs
        {
            if (people == null)
                return;

            int n = people.Count;
            if (n == 0)
                return;

            double singleSaham = radOrNaghs / n;

            foreach (var person in people)
            {
                if (radOrNaghs < 0)
                    person.SahmByNaghs = -singleSaham;
                else
                    person.SahmByRad = singleSaham;

                AddNaghsOrRad2By1(person.Children, singleSaham);
            }

        }

        /// <summary>
        /// Passes a rad or naghs amount down a tree with the same female 1, Neutral 1.5, male 2
        /// weighting as CalcErthByGherabat, using the same sign convention as AddNaghsOrRadEqual.
        /// Nothing happens for an empty list.
        /// </summary>
        private void AddNaghsOrRad2By1(List<Person>? people, double radOrNaghs)
        {
            if (people == null)
                return;

            int sCnt = people.Count(p => p.Gender == Gender.Female);
            int nCnt = people.Count(p => p.Gender == Gender.Neutral);
            int mCnt = people.Count(p => p.Gender == Gender.Male);
            int sahamCentum = (sCnt * 2) + (nCnt * 3) + (mCnt * 4);

            if (sahamCentum == 0)
                return;

            double singleSaham = (radOrNaghs * 2) / sahamCentum;

            foreach (var person in people)
            {
                double sahamePerson = singleSaham;
                if (person.Gender == Gender.Male)
                    sahamePerson = singleSaham * 2;
                else if (person.Gender == Gender.Neutral)
                    sahamePerson = singleSaham * 1.5;

                if (radOrNaghs < 0)
                    person.SahmByNaghs = -sahamePerson;
                else
                    person.SahmByRad = sahamePerson;

                AddNaghsOrRad2By1(person.Children, sahamePerson);
            }
        }

        /// <summary>
        /// Adds AutoMapper copies to SahmolErthes for the groups whose flags are set, in this
        /// order: _hamsaran, father, mother, _children, _ajdad, _brothersAndSisters, _akhval,
        /// _amam.
        /// </summary>
        private void CreateSahmolErthes(Tabagheh tabagheh)
        {
            if ((tabagheh & Tabagheh.Hamsar) == Tabagheh.Hamsar)
                foreach (var hamsar in _hamsaran)
                {
                    SahmolErthes.Add(_mapper.Map<SahmolErth>(hamsar));
                }

            if ((tabagheh & Tabagheh.Tabagheh1Parents) == Tabagheh.Tabagheh1Parents)
            {
                // Parents are added only when alive. An entry in _hamsaran is added even when its
                // shares are all 0.
                if (_father != null && _father.IsAlive)
                SahmolErthes.Add(_mapper.Map<SahmolErth>(_father));
                if (_mother != null && _mother.IsAlive)
                    SahmolErthes.Add(_mapper.Map<SahmolErth>(_mother));
            }

            if ((tabagheh & Tabagheh.Tabagheh1Children) == Tabagheh.Tabagheh1Children)
                AddSahmolErthesOfATree(_children);

            if ((tabagheh & Tabagheh.Tabagheh2Ajdad) == Tabagheh.Tabagheh2Ajdad)
                AddSahmolErthesOfATree(_ajdad);

            if ((tabagheh & Tabagheh.Tabagheh2BS) == Tabagheh.Tabagheh2BS)
                AddSahmolErthesOfATree(_brothersAndSisters);

            if ((tabagheh & Tabagheh.Tabagheh3Akhval) == Tabagheh.Tabagheh3Akhval)
                AddSahmolErthesOfATree(_akhval);

            if ((tabagheh & Tabagheh.Tabagheh3Amam) == Tabagheh.Tabagheh3Amam)
                AddSahmolErthesOfATree(_amam);
        }

        /// <summary>
        /// Adds each living person and stops there. For a dead person it goes down to their
        /// Children, so the living relatives nearest the root represent each branch.
        /// </summary>
        private void AddSahmolErthesOfATree(List<Person> people)
        {
            foreach (var person in people)
            {
                if (person.IsAlive)
                    SahmolErthes.Add(_mapper.Map<SahmolErth>(person));
                else if (person.Children != null && person.Children.Count > 0)
                    AddSahmolErthesOfATree(person.Children);
            }
        }

        /// <summary>
        /// Only _hamsaran[0] gets a fixed share: 1/4 with children and 1/2 without.
        /// </summary>
        private void CalcErthByFarzOfZoj(bool haveChildren)
        {
            if (haveChildren)
            {
                AddToArticleLaws("ماده ۹۱۳ ق.م", "با وجود فرزندان یا فرزندان فرزندان فرض زوج یک چهارم ترکه است");
                _hamsaran[0].SahmByFarz = 0.25;
            }
            else
            {
                AddToArticleLaws("ماده ۹۱۳ ق.م", "به خاطر فقدان فرزند فرض زوج نصف ترکه است");
                _hamsaran[0].SahmByFarz = 0.5;
            }
        }

        /// <summary>
        /// Splits 1/8 (with children) or 1/4 (without) equally over all entries. Example: two
        /// entries with children get 1/16 each.
        /// </summary>
        private void CalcErthByFarzOfZojat(bool haveChildren)
        {
            if (haveChildren)
            {
                AddToArticleLaws("ماده ۹۱۳ و شرح ماده ۹۴۶ ق.م",
                    "با وجود فرزندان یا فرزندان فرزندان فرض زوجه(زوجات) یک هشتم ترکه است");
                var singleSaham = 0.125;
                var cnt = _hamsaran.Count;

                var sahamRow = singleSaham / cnt;

                foreach (var zojat in _hamsaran)
                {
                    zojat.SahmByFarz = sahamRow;
                }
            }
            else
            {
                AddToArticleLaws("ماده ۹۱۳ و شرح ماده ۹۴۶ ق.م",
                    "به خاطر فقدان فرزند فرض زوجه(زوجات) یک چهارم ترکه است");
                var singleSaham = 0.25;
                var cnt = _hamsaran.Count;

                var sahamRow = singleSaham / cnt;

                foreach (var zojat in _hamsaran)
                {
                    zojat.SahmByFarz = sahamRow;
                }
            }

        }

        /// <summary>
        /// Gives the daughters their fixed shares and copies them down to their descendants. It
        /// throws when AllChildrenAreFemale is false, including when _children is empty.
        /// </summary>
        private void CalcErthByFarzOfChildren()
        {
            if (!AllChildrenAreFemale())
                throw new Exception("خطا! یا فرزند زنده ای نیست یا تنها دختر نیستند");

            if (_children.Count == 1)
            {
                AddToArticleLaws("ماده ۸۹۹ و ۹۰۲ ق.م", "فرزند درجه یک منحصر به یک دختر است بنابراین نصف ترکه را به فرض می برد و یا بین فرزندانش به قاعده ذکور دو برابر اناث تقسیم می شود");
                _children[0].SahmByFarz = 0.5;
            }
            else
            {
                var cnt = _children.Count;
                // This is 2/3 as a double. It is split equally, so three daughters get 2/9 each.
                var sahm = 0.6666666666666666;
                AddToArticleLaws("ماده ۸۹۹ و ۹۰۲ ق.م", "فرزندان درجه یک متوفی منحصر به چند دختر می باشند بنابراین دو سوم ترکه را به فرض می برند و یا به قاعده ذکور دو برابر اناث بین فرزندانشان تقسیم می شود.");
                foreach (var child in _children)
                {
                    child.SahmByFarz = sahm / cnt;
                }
            }

            // Copies each daughter's shares down her tree now. Rad and naghs set later reach her
            // descendants through AddNaghsOrRad2By1.
            foreach (var child in _children)
            {
                CalcSubNodesSahmsByZokoor2TimesOfEnath(child);
            }
        }
        /// <summary>
        /// Copies all four share kinds of person to its Children by weight (female 1, Neutral 1.5,
        /// male 2), then recurses, overwriting the children's earlier values on each call. Example:
        /// a SahmByFarz of 1/2 over a son and a daughter gives 1/3 and 1/6.
        /// </summary>
        private void CalcSubNodesSahmsByZokoor2TimesOfEnath(Person person)
        {
            if (person.Children == null)
                return;

            var countE = person.Children.Count(p => p.Gender == Gender.Female);
            var countM = person.Children.Count(p => p.Gender == Gender.Male);
            var countN = person.Children.Count(p => p.Gender == Gender.Neutral);
            var sahamCentum = countE + (countN * 1.5) + (countM * 2);
            foreach (var p in person.Children)
            {
                var coefficient = 1.0;
                if (p.Gender == Gender.Male)
                    coefficient = 2;
                else if (p.Gender == Gender.Neutral)
                    coefficient = 1.5;
                p.SahmByFarz = person.SahmByFarz * coefficient / sahamCentum;
                p.SahmByGherabat = person.SahmByGherabat * coefficient / sahamCentum;
                p.SahmByNaghs = person.SahmByNaghs * coefficient / sahamCentum;
                p.SahmByRad = person.SahmByRad * coefficient / sahamCentum;

                CalcSubNodesSahmsByZokoor2TimesOfEnath(p);
            }
        }

        /// <summary>
        /// Returns false for an empty list; otherwise true only when every root of _children is
        /// Female.
        /// </summary>
        private bool AllChildrenAreFemale()
        {
            if (_children.Count() > 0)
                return _children.Count(p => p.Gender != Gender.Female) == 0;
            else
                return false;
        }

        /// <summary>
        /// The fixed share is 1/6 with children, or with a living father when MotherHaveHajeb is
        /// true, and 1/3 otherwise.
        /// </summary>
        private void CalcErthByFarzOfMother(bool haveChildren, bool isFatherAlive)
        {
            if (haveChildren)
            {
                AddToArticleLaws("ماده ۹۰۸ و ۹۰۹‌ ق.م", "بخاطر وجود اولاد مادر بفرض یک ششم ترکه را می برد");
                _mother.SahmByFarz = 1.0 / 6;
            }
            else if (isFatherAlive && MotherHaveHajeb())
            {
                AddToArticleLaws("ماده ۸۹۲ ق.م", "هنگامی که متوفی لااقل ۲ برادر یا یک برادر و ۲ خواهر یا ۴ خواهر ابوینی یا ابی تنها داشته باشد و پدر متوفی در قید حیات باشد و از ارث ممنوع نباشد مگر به سبب قتل در این صورت مادر متوفی حاجب داشته و نمی تواند بیش از یک ششم ارث ببرد");
                _mother.SahmByFarz = 1.0 / 6;
            }
            else
            {
                AddToArticleLaws("ماده ۹۰۶ ق.م", "مادر حاجب ندارد و مورث فرزند یا نوه زنده‌ای ندارد بنابراین فرض مادر یک سوم ترکه است");
                _mother.SahmByFarz = 1.0 / 3;
            }
        }

        /// <summary>
        /// Without children, the father's fixed share is 0, and the remainder goes to him as
        /// SahmByGherabat in CalcErthTabagheh1.
        /// </summary>
        private void CalcErthByFarzOfFather(bool haveChildren)
        {
            if (haveChildren)
            {
                AddToArticleLaws("ماده ۹۰۸ و ۹۰۹‌ ق.م", "بخاطر وجود اولاد پدر بفرض یک ششم ترکه را می برد");
                _father.SahmByFarz = 1.0 / 6;
            }
            else
            {
                // Setting it explicitly also matters for SumOfFarzhaTabagheh1 and
                // CalcNaghsOrRadForTabagheh1, which add it whenever the father is alive.
                _father.SahmByFarz = 0;
            }

        }

        /// <summary>
        /// Counts living Abavaini or Abi roots of _brothersAndSisters, with a male weighing 2 and
        /// anyone else 1, and returns true at a weight of 4 or more. Two brothers, one brother with
        /// two sisters, or four sisters reach 4; one brother with one sister gives 3 and returns
        /// false.
        /// </summary>
        private bool MotherHaveHajeb()
        {
            var countMaleAlive_AbavainiAbi = _brothersAndSisters.Count(p => p.IsAlive && p.Gender == Gender.Male && (p.AbiOmmi == AbiOmmi.Abavaini || p.AbiOmmi == AbiOmmi.Abi));
            var countFemaleAlive_AbavainiAbi = _brothersAndSisters.Count(p => p.IsAlive && p.Gender != Gender.Male && (p.AbiOmmi == AbiOmmi.Abavaini || p.AbiOmmi == AbiOmmi.Abi));
            if (countMaleAlive_AbavainiAbi * 2 + countFemaleAlive_AbavainiAbi < 4)
                return false;
            return true;
        }
        #endregion

        #region Kalale - Calc_Tabagheh_2

        /// <summary>
        /// ماده ۹۱۵ تا ۹۲۷ ق.م
        /// </summary>
        private void CalcErthTabagheh2()
        {
            AddToArticleLaws("", "محاسبه ارث طبقه دوم:");

            //ماده ۹۱۸ ق.م
            DeleteAbiIfExistAbavaini(_brothersAndSisters);

            // _hamsaran always gets the shares for having no children in this group: 1/2 for the
            // first entry or 1/4 split over all entries.
            if (_hamsaran.Count > 0)
            {
                if (MovarethGender)
                    CalcErthByFarzOfZojat(false);
                else
                    CalcErthByFarzOfZoj(false);
            }
            // These LINQ queries are lazy and reread the lists each time they are enumerated. They
            // look at roots only, and descendants share through
            // CalcSubNodesSahmsByZokoorEqualEnath.
            var brothersAndSistersAmmi = _brothersAndSisters.Where(p => p.AbiOmmi == AbiOmmi.Ommi);
            var ajdadAmmi = _ajdad.Where(p => p.AbiOmmi == AbiOmmi.Ommi);
            int countBAndSAmmi = brothersAndSistersAmmi.Count();
            int countAjdadAmmi = ajdadAmmi.Count();

            // Example: one Ommi sibling and no Ommi _ajdad gives 1/6, split equally among that
            // sibling's children if any. A single Ommi grandparent with no Ommi sibling takes the
            // next branch and gets 1/3.
            if (countBAndSAmmi == 1 && countAjdadAmmi == 0)
            {
                AddToArticleLaws("ماده ۹۲۲ با لحاظ دو ماده ۹۰۳ و ۹۲۳ قوم", "کلاله امی منفرد یک ششم ترکه را به فرض می برد. و اگر مرده باشد سهم او به فرزندانش به قاعده ذکور مساوی اناث می رسد");
                brothersAndSistersAmmi.First().SahmByFarz = 1.0 / 6;
                CalcSubNodesSahmsByZokoorEqualEnath(brothersAndSistersAmmi.First());
            }
            else if (countBAndSAmmi > 0 || countAjdadAmmi > 0)
            {
                AddToArticleLaws("ماده ۹۲۴ و ۹۰۵ ق.م", "خویشاوندان امی جمعا یک سوم ترکه را به فرض می برند که بین آنها یا فرزندانشان(یا اگر جد و جده باشند والدینشان) به قاعده ذکور مساوی اناث تقسیم می شود");
                // 1/3 is split per head across both groups. One Ommi sibling with one Ommi
                // grandparent gives 1/6 each.
                var sahmPerEach = 1.0 / 3 / (countAjdadAmmi + countBAndSAmmi);
                foreach (var ajdad in ajdadAmmi)
                {
                    ajdad.SahmByFarz = sahmPerEach;
                    CalcSubNodesSahmsByZokoorEqualEnath(ajdad);
                }
                foreach (var bs in brothersAndSistersAmmi)
                {
                    bs.SahmByFarz = sahmPerEach;
                    CalcSubNodesSahmsByZokoorEqualEnath(bs);
                }
            }

            var bsAbiOmmi = _brothersAndSisters.Where(p => p.AbiOmmi == AbiOmmi.Abavaini || p.AbiOmmi == AbiOmmi.Abi);
            var bsAbiOmmiEnath = bsAbiOmmi.Where(p => p.Gender == Gender.Female);
            var ajdadAbi = _ajdad.Where(p => p.AbiOmmi == AbiOmmi.Abi);
            // Holds only when there are no Abi _ajdad and every Abi or Abavaini sibling is Female.
            // Two sisters and no Abi _ajdad give 2 + 0 == 2, while a Neutral sibling or any Abi
            // grandparent makes it false.
            if (bsAbiOmmi.Count() > 0 && bsAbiOmmi.Count() + ajdadAbi.Count() == bsAbiOmmiEnath.Count()) //احتمال وجود جد و جده ابی - حاجب بودن آنها
            {
                AddToArticleLaws("", "انحصار خویشاوندان ابی یا ابوینی به خواهر یا خواهران ابی یا ابوینی");
                if (bsAbiOmmiEnath.Count() == 1)
                {
                    AddToArticleLaws("ماده ۸۹۹ ق.م", "انحصار وراث ابوینی یا ابی به یک خواهر که نصف ترکه را به فرض می برد و در صورتیکه مرده باشد سهم او بین فرزندانش به قاعده ذکور دو برابر اناث تقسیم می شود");
                    bsAbiOmmiEnath.First().SahmByFarz = 1.0 / 2; //یک خواهر، نصف ترکه به فرض
                    CalcSubNodesSahmsByZokoor2TimesOfEnath(bsAbiOmmiEnath.First());
                }
                else
                {
                    AddToArticleLaws("ماده ۹۲۴ و ۹۰۵ ق.م", "دو یا چند خواهر ابی یا ابوینی دو سوم ترکه را به فرض می برند که بین آنها به نسبت مساوی تقسیم می شود و درصورتیکه مرده باشند سهم هریک بین فرزندانشان به قاعده ذکور دو برابر اناث تقسیم می گردد");
                    foreach (var enath in bsAbiOmmiEnath)
                    {
                        enath.SahmByFarz = 2.0 / 3 / bsAbiOmmiEnath.Count();
                        CalcSubNodesSahmsByZokoor2TimesOfEnath(enath);
                    }
                }

                // Example: one sister at 1/2 and one Ommi sibling at 1/6 leave 1/3, all of which
                // goes to the sister as SahmByRad. The Ommi relatives get no rad here.
                var sum = 1 - SumOfFarzhaTabagheh2();
                if (sum > 0)
                {
                    AddToArticleLaws("ماده ۹۰۵ و ۹۱۹ ق.م", "جمع فرضها کمتر از یک است که باید بین فرض برها یعنی خواهران ابی یا ابوینی به تساوی رد شود و در صورت فوت ایشان به قاعده ذکور دو برابر اناث بین فرزندانشان تقسیم شود");
                    //بقیه به خواهر داده شود
                    foreach (var enath in bsAbiOmmiEnath)
                    {
                        enath.SahmByRad = sum / bsAbiOmmiEnath.Count();
                        CalcSubNodesSahmsByZokoor2TimesOfEnath(enath);
                    }
                }
                else if (sum < 0)
                {
                    AddToArticleLaws("ماده ۹۲۷ ق.م", "جمع فرضها بیش از یک است که این نقص بر سهم خواهران ابی یا ابوینی به تساوی اعمال می شود و در صورت فوت ایشان به قاعده ذکور دو برابر اناث بین فرزندانشان تقسیم شود");
                    //نقصان به سهم خواهر یا خواهرها داده شود
                    foreach (var enath in bsAbiOmmiEnath)
                    {
                        // Example: a husband 1/2 and two sisters at 1/3 each sum to 7/6. The
                        // shortfall of 1/6 is stored as a positive SahmByNaghs of 1/12 per sister.
                        enath.SahmByNaghs = -sum / bsAbiOmmiEnath.Count();
                        CalcSubNodesSahmsByZokoor2TimesOfEnath(enath);
                    }

                }
            }
            else if (ajdadAbi.Count() + bsAbiOmmi.Count() > 0)
            {
                // Reached when there is a male or Neutral Abi or Abavaini sibling, or any Abi
                // grandparent. These relatives share what the fixed shares leave, weighted 2 for
                // male, 1.5 for Neutral and 1 for female.
                AddToArticleLaws("ماده ۹۲۰ ق.م", "به خاطر عدم انحصار وراث ابی یا ابوینی به خواهر یا خواهران، خویشاوندان ابوینی یا ابی طبقه دوم به قرابت و به قاعده ذکور دو برابر اناث بقیه ترکه را می برند");
                var sumOfFarz = SumOfFarzhaTabagheh2();
                Console.WriteLine($"مجموع فروض طبقه دوم: {sumOfFarz}");
                if (sumOfFarz > 1)
                {
                    Console.WriteLine("خطا: اینجا نباید جمع فروض بیش از یک می شد!!");
                    // Calc has no catch, so this exception reaches Calc's caller.
                    throw new Exception("در این شرایط جمع فرضها باید کمتر از یک باشد");
                }
                var countMaleAbiOmmi = ajdadAbi.Count(p => p.Gender == Gender.Male) +
                    bsAbiOmmi.Count(p => p.Gender == Gender.Male);
                var countFemaleAbiOmmi = ajdadAbi.Count(p => p.Gender == Gender.Female) +
                    bsAbiOmmi.Count(p => p.Gender == Gender.Female);
                var countNeutralAbiOmmi = bsAbiOmmi.Count(p => p.Gender == Gender.Neutral);
                // Example: _hamsaran at 1/4 and one Ommi sibling at 1/6 leave 7/12. An Abi
                // grandfather and an Abavaini brother (weight 4) then get 7/24 each.
                var sahamCurrent = (1 - sumOfFarz) / ((countMaleAbiOmmi * 2) + (countNeutralAbiOmmi * 1.5) + countFemaleAbiOmmi);

                //به قاعده ذکور دو برابر اناث از باقیمانده سهم برند
                foreach (var ajdad in ajdadAbi)
                {
                    switch (ajdad.Gender)
                    {
                        case Gender.Male:
                            ajdad.SahmByGherabat = sahamCurrent * 2;
                            break;
                        case Gender.Neutral:
                            ajdad.SahmByGherabat = sahamCurrent * 1.5;
                            break;
                        case Gender.Female:
                            ajdad.SahmByGherabat = sahamCurrent;
                            break;
                    }
                    CalcSubNodesSahmsByZokoor2TimesOfEnath(ajdad);
                }
                foreach (var bs in bsAbiOmmi)
                {
                    switch (bs.Gender)
                    {
                        case Gender.Male:
                            bs.SahmByGherabat = sahamCurrent * 2;
                            break;
                        case Gender.Neutral:
                            bs.SahmByGherabat = sahamCurrent * 1.5;
                            break;
                        case Gender.Female:
                            bs.SahmByGherabat = sahamCurrent;
                            break;
                    }
                    CalcSubNodesSahmsByZokoor2TimesOfEnath(bs);
                }
            }
            else
            {
                // Only Ommi relatives remain, so the rest after the fixed shares is split equally
                // per head as rad. Example: one Ommi brother alone gets 1/6 by farz plus 5/6 by
                // rad.
                AddToArticleLaws("ماده ۹۰۵ و ۹۲۱ و ۹۲۳ و ۹۲۴", "باقیمانده ترکه بین خویشاوندان امی به قاعده ذکور برابر با اناث رد می شود");
                var sumOfFarz = SumOfFarzhaTabagheh2();
                Console.WriteLine($"مجموع فروض طبقه دوم: {sumOfFarz}");
                if (sumOfFarz >= 1)
                {
                    Console.WriteLine("خطا: اینجا باید جمع فروض کمتر از یک می شد!!");
                    throw new Exception("در این شرایط جمع فرضها باید کمتر از یک باشد");
                }
                var countAmmi = countBAndSAmmi + countAjdadAmmi;
                var currentSaham = (1 - sumOfFarz) / countAmmi;
                foreach (var ajdad in ajdadAmmi)
                {
                    ajdad.SahmByRad = currentSaham;
                    CalcSubNodesSahmsByZokoorEqualEnath(ajdad);
                }
                foreach (var bsAmmi in brothersAndSistersAmmi)
                {
                    bsAmmi.SahmByRad = currentSaham;
                    CalcSubNodesSahmsByZokoorEqualEnath(bsAmmi);
                }
            }

            CreateSahmolErthes(Tabagheh.Tabagheh2Ajdad | Tabagheh.Tabagheh2BS | Tabagheh.Hamsar);
        }

        /// <summary>
        /// Sums the fixed shares of _hamsaran and of the roots of _ajdad and _brothersAndSisters.
        /// Descendants' copied values are not added again.
        /// </summary>
        private double SumOfFarzhaTabagheh2()
        {
            var sumOfFarzha = 0.0;
            if (_hamsaran != null)
                foreach (var hamsar in _hamsaran)
                {
                    sumOfFarzha += hamsar.SahmByFarz;
                }
            foreach (var ajdad in _ajdad)
            {
                sumOfFarzha += ajdad.SahmByFarz;
            }
            foreach (var bs in _brothersAndSisters)
            {
                sumOfFarzha += bs.SahmByFarz;
            }

            return sumOfFarzha;
        }

        //استفاده برای محاسبه و توزیع سهام هر فرد بین فرزندانش به قاعده ذکور مساوی اناث
        private void CalcSubNodesSahmsByZokoorEqualEnath(Person person)
        {
            if (person == null || person.Children == null || person.Children.Count() == 0)
                return;

            var countChilds = person.Children.Count();
            foreach (var child in person.Children)
            {
                child.SahmByFarz = person.SahmByFarz / countChilds;
                child.SahmByGherabat = person.SahmByGherabat / countChilds;
                child.SahmByNaghs = person.SahmByNaghs / countChilds;
                child.SahmByRad = person.SahmByRad / countChilds;
                CalcSubNodesSahmsByZokoorEqualEnath(child);
            }
        }

        /// <summary>
        /// When a root list has both Abavaini and Abi entries, records the article and removes
        /// every Abi root from the stored tree. The removal outlasts the calculation.
        /// </summary>
        private void DeleteAbiIfExistAbavaini(List<Person> people)
        {
            if (people == null)
                return;

            bool existAbavaini = people.Exists(p => p.AbiOmmi == AbiOmmi.Abavaini);
            bool existAbi = people.Exists(p => p.AbiOmmi == AbiOmmi.Abi);
            if (existAbavaini && existAbi) //Only Mahjub بودن خویشاوندان ابوینی نسبت به ابی 
            {
                // The category is read from the first entry and chooses the article text. Any
                // category other than the three listed throws.
                var tabagheh = people.First().Tabagheh;
                //اخوه ابی فقط با اخوه ابوینی محجوب هستند
                if (tabagheh == Tabagheh.Tabagheh2BS)
                    AddToArticleLaws("ماده ۹۱۸ ق.م", "با وجود اخوه ابوینی اخوه ابی از ارث محروم است. بنابراین حذف شدند");
                //اعمام ابی فقط با اعمام ابوینی محجوب هستند
                else if (tabagheh == Tabagheh.Tabagheh3Amam)
                    AddToArticleLaws("ماده ۹۳۰ ق.م", "اعمام ابی با وجود اعمام ابوینی از ارث محرومند. بنابراین حذف شدند");
                //اخوال ابی فقط با اخوال ابوینی محجوب هستند
                else if (tabagheh == Tabagheh.Tabagheh3Akhval)
                    AddToArticleLaws("ماده ۹۳۰ ق.م", "اخوال ابی با وجود اخوال ابوینی از ارث محرومند. بنابراین حذف شدند");
                else
                    throw new Exception("متد حاجب بودن خویشاوندان ابوینی برای ابی تنها برای اخوه اعمام و اخوال قابل استفاده است");

                // The loop runs backwards because RemoveChild removes from this same list object.
                // Each RemoveChild call also raises InvalidateResult and toggles IsWorking.
                for (int i = people.Count - 1; i >= 0; i--)
                {
                    var p = people[i];
                    if (p.AbiOmmi == AbiOmmi.Abi)
                        RemoveChild(p, tabagheh);
                }
            }
        }
        #endregion
        #region calc tabagheh 3

        /// <summary>
        /// ماده ۹۲۸ تا ۹۳۶ ق.م
        /// </summary>
        private void CalcErthTabagheh3()
        {
            AddToArticleLaws("", "محاسبه ارث طبقه سوم:");

            //ماده ۹۳۰ ق.م
            DeleteAbiIfExistAbavaini(_amam);
            DeleteAbiIfExistAbavaini(_akhval);

            // Tracks the part of the whole still unassigned. It is reduced by the same amounts
            // that CalcErthByFarzOfZojat and CalcErthByFarzOfZoj assign in total.
            var remainTarakeh = 1.0;
            if (_hamsaran.Count > 0)
            {
                if (MovarethGender)
                {
                    CalcErthByFarzOfZojat(false);
                    remainTarakeh -= 0.25;
                }
                else
                {
                    CalcErthByFarzOfZoj(false);
                    remainTarakeh -= 0.5;
                }
            }

            //ابتدا اخوال را می چینیم زیرا همیشه به فرض بوده و محجوب کر نمی باشند
            if (_akhval.Count() > 0)
            {
                // Example: with one entry in _hamsaran as a wife (1/4), the _akhval take 1/3 and
                // 5/12 remain.
                AddToArticleLaws("ماده ۹۳۵ ق.م", "اخوال همواره به فرض ارث می برند و سهم آنها از ترکه در صورت انفراد یا تعدد همواره یک سوم ترکه است");
                remainTarakeh -= 1.0 / 3;
                AddAkhvalFarzesOrRads(true, 1.0 / 3);
            }
            // When _amam exists, it takes the whole remainder and _akhval get no rad. Otherwise
            // the remainder reaches _akhval as rad, split the same way as their fixed third.
            if (_amam.Count() > 0)
            {
                AddAmamGherabat(remainTarakeh);
                remainTarakeh = 0;
            }
            else
                AddAkhvalFarzesOrRads(false, remainTarakeh);

            // Descendants then inherit: _akhval and Ommi _amam split equally, and Abi or Abavaini
            // _amam by gender weight.
            foreach (var dayeMadari in _akhval)
            {
                CalcSubNodesSahmsByZokoorEqualEnath(dayeMadari);
            }
            foreach (var am in _amam.Where(p => p.AbiOmmi == AbiOmmi.Abavaini || p.AbiOmmi == AbiOmmi.Abi))
            {
                CalcSubNodesSahmsByZokoor2TimesOfEnath(am);
            }
            foreach (var am in _amam.Where(p => p.AbiOmmi == AbiOmmi.Ommi))
            {
                CalcSubNodesSahmsByZokoorEqualEnath(am);
            }


            CreateSahmolErthes(Tabagheh.Hamsar | Tabagheh.Tabagheh3Amam | Tabagheh.Tabagheh3Akhval);
        }

        /// <summary>
        /// Splits tarakeh over _amam. A single Ommi person gets 1/6 and several Ommi get 1/3 split
        /// equally, while Abi and Abavaini share the rest weighted 2 for male, 1.5 for Neutral and
        /// 1 for female. Example: with 1 to share, an Ommi uncle gets 1/6, and an Abavaini uncle
        /// and aunt get 5/9 and 5/18.
        /// </summary>
        private void AddAmamGherabat(double tarakeh)
        {
            if (_amam.Count() == 0)
                return;

            AddToArticleLaws("ماده ۹۳۴ و ۹۳۵ ق.م", "اعمام باقیمانده ترکه را پس از کسر فرض اخوال -در صورت وجود- به قرابت می برند");

            var remainOfTarakeh = tarakeh;
            var amamAmmi = _amam.Where(p => p.AbiOmmi == AbiOmmi.Ommi);
            var amamAbiOmmi = _amam.Where(p => p.AbiOmmi == AbiOmmi.Abavaini || p.AbiOmmi == AbiOmmi.Abi);

            if (amamAmmi.Count() == 1)
            {
                AddToArticleLaws("ماده ۹۳۵ ق.م", "عمو یا عمه امی منفرد یک ششم از سهم اعمام را به قرابت می برد");
                amamAmmi.First().SahmByGherabat = tarakeh * (1.0 / 6);
                remainOfTarakeh -= tarakeh * (1.0 / 6);
            }
            else if (amamAmmi.Count() > 1)
            {
                AddToArticleLaws("ماده ۹۳۵ ق.م", "اعمام امی متعدد یک سوم از سهم اعمام را به قرابت و به قاعده ذکور مساوی اناث می برند");
                foreach (var am in amamAmmi)
                {
                    am.SahmByGherabat = tarakeh * (1.0 / 3) / amamAmmi.Count();
                }
                remainOfTarakeh -= tarakeh * (1.0 / 3);
            }

            if (amamAbiOmmi.Count() > 0)
            {
                if (amamAmmi.Count() == 0)
                    AddToArticleLaws("ماده ۹۳۵ ق.م", "سهم اعمام بین اعمام ابوینی یا ابی به قاعده ذکور دو برابر اناث تقسیم می شود");
                else
                    AddToArticleLaws("ماده ۹۳۵ ق.م", "باقیمانده سهم اعمام بین اعمام ابوینی یا ابی به قاعده ذکور دو برابر اناث تقسیم می شود");

                //ذکور دو برابر اناث
                var countMaleAbiOmmi = amamAbiOmmi.Count(p => p.Gender == Gender.Male);
                var countFemaleAbiOmmi = amamAbiOmmi.Count(p => p.Gender == Gender.Female);
                var countNeutralAbiOmmi = amamAbiOmmi.Count(p => p.Gender == Gender.Neutral);
                var singleGherabat = remainOfTarakeh / ((countMaleAbiOmmi * 2) + (countNeutralAbiOmmi * 1.5) + countFemaleAbiOmmi);
                foreach (var am in amamAbiOmmi)
                {
                    switch (am.Gender)
                    {
                        case Gender.Male:
                            am.SahmByGherabat = singleGherabat * 2;
                            break;
                        case Gender.Neutral:
                            am.SahmByGherabat = singleGherabat * 1.5;
                            break;
                        case Gender.Female:
                            am.SahmByGherabat = singleGherabat;
                            break;
                    }
                }
                remainOfTarakeh = 0;
            }
            else
            {
                // With no Abi or Abavaini _amam, the Ommi ones take what is left as rad, on top of
                // their gherabat.
                foreach (var am in amamAmmi)
                {
                    am.SahmByRad = remainOfTarakeh / amamAmmi.Count();
                }
            }
        }

        /// <summary>
        /// Splits farzOrRadKol over _akhval, writing SahmByFarz when calcForFarz is true and
        /// SahmByRad otherwise. Articles are recorded only for the fixed-share pass.
        /// </summary>
        private void AddAkhvalFarzesOrRads(bool calcForFarz = true, double farzOrRadKol = 1.0 / 3)
        {
            if (_akhval.Count == 0)
                return;

            var remainOfFarz = farzOrRadKol;

            var akhvalAmmi = _akhval.Where(p => p.AbiOmmi == AbiOmmi.Ommi);
            var akhvalAbiOmmi = _akhval.Where(p => p.AbiOmmi == AbiOmmi.Abavaini || p.AbiOmmi == AbiOmmi.Abi);

            double farzOfAkhvalAmmi = remainOfFarz;
            // The Ommi portion is 1/6 for one person and 1/3 for several, but only when Abi or
            // Abavaini _akhval exist. Otherwise the Ommi ones take all of it.
            if (akhvalAbiOmmi.Count() > 0)
            {
                if (akhvalAmmi.Count() == 1)
                    farzOfAkhvalAmmi = remainOfFarz * (1.0 / 6);
                else if (akhvalAmmi.Count() > 1)
                    farzOfAkhvalAmmi = remainOfFarz * (1.0 / 3);
                else
                    farzOfAkhvalAmmi = 0;
            }
            else
            {
                farzOfAkhvalAmmi = remainOfFarz;
            }


            if (akhvalAmmi.Count() == 1)
            {
                if (calcForFarz)
                {
                    if (akhvalAbiOmmi.Count() > 0)
                        AddToArticleLaws("ماده ۹۳۵ ق.م", "خاله یا دایی امی منفرد یک ششم از یک سوم فرض اخوال را می برد");
                    else
                        AddToArticleLaws("ماده ۹۳۵ ق.م", "با توجه به فقدان اخوال ابی یا ابوینی کل یک سوم سهم اخوال به اخوال امی می‌رسد");
                }
                if (calcForFarz)
                    akhvalAmmi.First().SahmByFarz = farzOfAkhvalAmmi;
                else
                    akhvalAmmi.First().SahmByRad = farzOfAkhvalAmmi;
            }
            else if (akhvalAmmi.Count() > 1)
            {
                if (calcForFarz)
                {
                    if (akhvalAbiOmmi.Count() > 0)
                        AddToArticleLaws("ماده ۹۳۵ ق.م", "اخوال امی متعدد یک سوم از یک سوم فرض اخوال را به فرض می برند");
                    else
                        AddToArticleLaws("ماده ۹۳۵ ق.م", "با توجه به فقدان اخوال ابی یا ابوینی کل یک سوم سهم اخوال به اخوال امی می‌رسد");
                }

                var singleSahm = farzOfAkhvalAmmi / akhvalAmmi.Count();
                foreach (var ammi in akhvalAmmi)
                {
                    if (calcForFarz)
                        ammi.SahmByFarz = singleSahm;
                    else
                        ammi.SahmByRad = singleSahm;
                }
            }

            remainOfFarz -= farzOfAkhvalAmmi;
            // The rest is split equally per head, not by gender. Example: a fixed 1/3 with one
            // Ommi and two Abavaini _akhval gives 1/18 and then 5/36 each.
            var farzOfRow = remainOfFarz / akhvalAbiOmmi.Count();
            if (calcForFarz && akhvalAbiOmmi.Count() > 0)
                AddToArticleLaws("ماده ۹۳۵ ق.م", "اخوال ابی یا ابوینی باقیمانده سهم اخوال یعنی باقیمانده یک سوم را پس از کسر فرض احتمالی اخوال امی به فرض می برند");
            foreach (var abavainiOrAbi in akhvalAbiOmmi)
            {
                if (calcForFarz)
                    abavainiOrAbi.SahmByFarz = farzOfRow;
                else
                    abavainiOrAbi.SahmByRad = farzOfRow;
            }
        }
        #endregion

        /// <summary>
        /// حذف طبقات اضافه
        /// </summary>
        void CleanAllTrees()
        {
            int darajehMini = FindSmallestDarajehOfAliveHeirs(_children);
            _children = ExtractAllHeirsWithDarajehLessThanOrEqual(_children, darajehMini);

            darajehMini = FindSmallestDarajehOfAliveHeirs(_ajdad);
            _ajdad = ExtractAllHeirsWithDarajehLessThanOrEqual(_ajdad, darajehMini);

            darajehMini = FindSmallestDarajehOfAliveHeirs(_akhval);
            _akhval = ExtractAllHeirsWithDarajehLessThanOrEqual(_akhval, darajehMini);

            darajehMini = FindSmallestDarajehOfAliveHeirs(_amam);
            _amam = ExtractAllHeirsWithDarajehLessThanOrEqual(_amam, darajehMini);

            darajehMini = FindSmallestDarajehOfAliveHeirs(_brothersAndSisters);
            _brothersAndSisters = ExtractAllHeirsWithDarajehLessThanOrEqual(_brothersAndSisters, darajehMini);

            _children = RemoveEndlessRoots(_children);
            _ajdad = RemoveEndlessRoots(_ajdad);
            _akhval = RemoveEndlessRoots(_akhval);
            _amam = RemoveEndlessRoots(_amam);
            _brothersAndSisters = RemoveEndlessRoots(_brothersAndSisters);

            // Raised without awaiting, so Calc continues before the subscribers finish.
            Notify?.Invoke(MovarethFullName); //To tree page get nofity
        }

        /// <summary>
        /// Builds new lists of the same Person objects, keeping nodes with Darajeh up to darajeh
        /// and replacing each kept node's Children with its filtered list. The stored tree is
        /// changed through those objects.
        /// </summary>
        private List<Person> ExtractAllHeirsWithDarajehLessThanOrEqual(List<Person> nodes, int darajeh)
        {
            List<Person> people = new List<Person>();
            for (int i = 0; i < nodes.Count; i++)
            {
                if (nodes[i].Darajeh <= darajeh)
                {
                    people.Add(nodes[i]);

                    if (nodes[i].Children != null)
                        people[i].Children = ExtractAllHeirsWithDarajehLessThanOrEqual(nodes[i].Children, darajeh);
                }
            }
            return people;
        }

        /// <summary>
        /// Returns the smallest Darajeh of a living person in the tree, or Int32.MaxValue when
        /// there is none, in which case the next step keeps every level. A living node is returned
        /// at once because nothing below it can have a smaller Darajeh.
        /// </summary>
        private int FindSmallestDarajehOfAliveHeirs(List<Person> nodes)
        {
            int returnValue = Int32.MaxValue;

            foreach (var node in nodes)
            {
                if (node.IsAlive && node.Darajeh < returnValue)
                {
                    return node.Darajeh;
                }
                if (node.Children != null)
                    returnValue = Math.Min(returnValue, FindSmallestDarajehOfAliveHeirs(node.Children));
            }
            return returnValue;
        }

        /// <summary>
        /// Children are pruned before their parent is checked, so a dead parent whose whole subtree
        /// was dead and has just been removed goes too. Living nodes stay even without children.
        /// </summary>
        private List<Person> RemoveEndlessRoots(List<Person> nodes)
        {
            for (int i = nodes.Count - 1; i >= 0; i--)
            {
                if (nodes[i].Children != null && nodes[i].Children.Count > 0)
                {
                    nodes[i].Children = RemoveEndlessRoots(nodes[i].Children);
                }
                if (!nodes[i].IsAlive)
                {
                    if (nodes[i].Children == null || nodes[i].Children.Count == 0)
                    {
                        nodes.RemoveAt(i);
                    }
                }
            }
            return nodes;
        }
        #region Hamsaran methods
        /// <summary>
        /// The new entry gets the gender opposite to MovarethGender and no IdAuto. Changing
        /// MovarethGender later does not update entries already added.
        /// </summary>
        public void AddHamsar(string fullName)
        {
            _hamsaran.Add(new Person
            {
                FullName = fullName,
                Gender = MovarethGender ? Gender.Female : Gender.Male,
                Tabagheh = Tabagheh.Hamsar,
            });

            InvalidateResult();
        }

        public void RemoveHamsar(Person person)
        {
            // List.Remove drops the first matching entry and leaves the list unchanged if none
            // matches.
            _hamsaran.Remove(person);

            InvalidateResult();
        }

        public void RemoveAllHamsaran()
        {
            // A new list object is assigned, so a list returned earlier by Hamsaran() keeps the
            // old entries.
            _hamsaran = new List<Person>();

            InvalidateResult();
        }
        #endregion
    }
}
