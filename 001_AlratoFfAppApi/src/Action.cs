/*
 * Describes an action that can be run with arguments and arranged in a tree, each action having a
 * parent and its own catalog of child actions.
 */
using System;
using System.Drawing;

namespace Alrato.Ff.App.Api
{
    /// <summary>
    /// Run and action from here.
    /// </summary>
    public delegate void ActionRunHandler(IActionRunArguments arguments);

    public enum ActionType
    {
        Normal,
        Folder

    }

    public interface IAction
    {
        System.Guid Id { get; }

        Image Icon { get; set; }

        string Caption { get; set; }

        /// <summary>
        /// A flags value, so one action can name several contexts at once.
        /// </summary>
        ApplicationContext SupportedContext { get; set; }

        ActionType ActionType { get; set; }

        ActionRunHandler RunHandler { get; set; }

        void Run(IActionRunArguments runArguments);

        IAction Parent { get; }

        IActionCatalog Children { get; }
    }
}
