/*
 * Connects menu items and toolbar buttons to Command objects. A Command's instance list hooks each
 * menu item's Click and registers each toolbar button with CommandManager, which keeps a static
 * table from buttons to commands and attaches one ButtonClick handler per toolbar. CommandManager
 * subscribes to Application.Idle; while Enabled, it runs every command's update handler and copies
 * Enabled and Checked onto the command's menu items and buttons. Commands are looked up by tag.
 */
using System;
using System.Collections;
using System.Windows.Forms;

namespace Obvenia.Windows.Forms
{
	/// <summary>
	/// A user command shown by menu items and toolbar buttons (its instances). The update handler
	/// sets Enabled and Checked; a click on any instance runs the execute handler.
	/// </summary>
	public class Command
	{
		public delegate void ExecuteHandler(Command cmd);
		public delegate void UpdateHandler(Command cmd);

		private string tag;
		private ExecuteHandler execute;
		private UpdateHandler update;
		private bool enabled = true;
		private bool isChecked;
		private CommandInstanceList instances;

		public Command(string tag, ExecuteHandler execute, UpdateHandler update)
		{
			this.tag = tag;
			this.execute = execute;
			this.update = update;
			instances = new CommandInstanceList(this);
		}

		public string Tag { get { return tag; } }
		/// <summary>
		/// Enabled and Checked only hold values; the menu items and buttons change when
		/// ProcessUpdate next runs.
		/// </summary>
		public bool Enabled { get { return enabled; } set { enabled = value; } }
		public bool Checked { get { return isChecked; } set { isChecked = value; } }
		public CommandInstanceList CommandInstances { get { return instances; } }

		internal void Execute()
		{
			if (execute != null)
				execute(this);
		}

		/// <summary>Runs the update handler, then shows Enabled and Checked on every instance.</summary>
		internal void ProcessUpdate()
		{
			if (update != null)
				update(this);
			foreach (object instance in instances)
			{
				MenuItem item = instance as MenuItem;
				if (item != null)
				{
					item.Enabled = enabled;
					item.Checked = isChecked;
				}
				ToolBarButton button = instance as ToolBarButton;
				if (button != null)
				{
					button.Enabled = enabled;
					// Only toggle-style buttons show Checked as their pushed state; other buttons
					// reflect Enabled alone.
					if (button.Style == ToolBarButtonStyle.ToggleButton)
						button.Pushed = isChecked;
				}
			}
		}

		public class CommandInstanceList : IEnumerable
		{
			private Command command;
			private ArrayList items = new ArrayList();

			internal CommandInstanceList(Command command)
			{
				this.command = command;
			}

			public void Add(object[] instances)
			{
				foreach (object instance in instances)
				{
					items.Add(instance);
					// Menu items run the command from their Click event; a disabled menu item
					// raises no Click, so the Enabled state set by ProcessUpdate is what gates it.
					if (instance is MenuItem)
						((MenuItem)instance).Click += new EventHandler(OnMenuClick);
					else if (instance is ToolBarButton)
						CommandManager.Register((ToolBarButton)instance, command);
				}
			}

			private void OnMenuClick(object sender, EventArgs e)
			{
				command.Execute();
			}

			public IEnumerator GetEnumerator()
			{
				return items.GetEnumerator();
			}
		}
	}

	/// <summary>
	/// Holds the commands; while Enabled it brings them up to date whenever the application goes idle.
	/// </summary>
	public class CommandManager
	{
		/// <summary>
		/// Static table shared by every manager: buttons map to their Command, and toolbars map to
		/// true once their ButtonClick handler is attached.
		/// </summary>
		private static Hashtable buttons = new Hashtable();
		private CommandList commands = new CommandList();
		private bool enabled;

		public CommandManager()
		{
			Application.Idle += new EventHandler(OnIdle);
		}

		public CommandList Commands { get { return commands; } }

		public bool Enabled { get { return enabled; } set { enabled = value; } }

		public void ProcessUpdates()
		{
			foreach (Command cmd in commands)
				cmd.ProcessUpdate();
		}

		private void OnIdle(object sender, EventArgs e)
		{
			if (enabled)
				ProcessUpdates();
		}

		/// <summary>A toolbar button runs its command through its ToolBar's ButtonClick.</summary>
		internal static void Register(ToolBarButton button, Command command)
		{
			buttons[button] = command;
			// A toolbar gets one handler however many of its buttons register; a button that has
			// no toolbar yet gets no handler here.
			if (button.Parent != null && !buttons.ContainsKey(button.Parent))
			{
				buttons[button.Parent] = true;
				button.Parent.ButtonClick += new ToolBarButtonClickEventHandler(OnButtonClick);
			}
		}

		private static void OnButtonClick(object sender, ToolBarButtonClickEventArgs e)
		{
			Command command = buttons[e.Button] as Command;
			// ButtonClick fires for every button on the toolbar, so the lookup skips buttons that
			// were never registered and commands that are disabled.
			if (command != null && command.Enabled)
				command.Execute();
		}

		public class CommandList : IEnumerable
		{
			private ArrayList list = new ArrayList();

			public void Add(Command cmd)
			{
				list.Add(cmd);
			}

			public Command this[string tag]
			{
				get
				{
					// Linear search: the first command with an equal tag wins, and an unknown tag
					// gives null.
					foreach (Command cmd in list)
						if (cmd.Tag == tag)
							return cmd;
					return null;
				}
			}

			public IEnumerator GetEnumerator()
			{
				return list.GetEnumerator();
			}
		}
	}
}
