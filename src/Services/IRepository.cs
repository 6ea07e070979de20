/*
 * Holds the case that the components share: the deceased's name, gender and Tarakeh, the relatives
 * by kind, the article texts and the results of Calc in SahmolErthes. Components call its setters
 * and removers, and it raises events. Notify tells them to redraw, NotifyOneMessage sends a single
 * message with a ToastLevel, and InvalidateResult tells CalculateErth to hide results that no
 * longer match.
 */
using ErthOnline.Models;
using Microsoft.AspNetCore.Components.Forms;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace ErthOnline.Services
{
    public interface IRepository
    {
        bool IsWorking { get; }
        string MovarethFullName { get; set; }
        /// <summary>
        /// true means male, as in NewMovarethVM.
        /// </summary>
        bool MovarethGender { get; set; }
        decimal MovarethTarakeh { get; set; }
        List<ArticleLaw> ArticleLaws { get; }
        List<SahmolErth> SahmolErthes { get; }

        /// <summary>
        /// Handlers return a Task; MovarethComponent and ParentsComponent redraw on it and ignore
        /// the string.
        /// </summary>
        event Func<string, Task> Notify;
        event Action<string, ToastLevel> NotifyOneMessage;
        event Action InvalidateResult;

        List<Person> GetChildren();
        List<Person> GetAjdad();
        List<Person> GetBrothersAndSisters();
        List<Person> GetAmam();
        List<Person> GetAkhval();
        void AddChild(Person parentNode, Person child, Tabagheh tabagheh);
        void RemoveChild(Person child, Tabagheh tabagheh);
        void SetAbiOmmi(Person person, AbiOmmi abiOmmi);

        Person GetFather();
        /// <summary>
        /// The bool is whether the parent is alive; ParentsComponent always passes true.
        /// </summary>
        void SetFather(string fullName, bool isAlive);
        void RemoveFather();
        Person GetMother();
        void SetMother(string fullName, bool isAlive);
        void RemoveMother();

        List<Person> Hamsaran();
        void AddHamsar(string fullName);
        void RemoveHamsar(Person person);
        void RemoveAllHamsaran();

        /// <summary>
        /// Loading, starting and saving are async, but Calc is synchronous, so CalculateErth can
        /// show SahmolErthes right after calling it.
        /// </summary>
        Task NewFile(NewMovarethVM movareth);
        Task LoadMovareth(string strFileName);
        Task LoadMovareth(IBrowserFile file);
        Task SaveAndDownload();
        void Calc();
    }
}
