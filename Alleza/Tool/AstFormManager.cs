/*
 * Finds, counts, activates and closes forms among a parent's owned forms and MDI children,
 * matching them by Name and, in GetMdiChild, also by Tag.
 */
using System.Windows.Forms;

namespace Alleza.Tool
{
	public class AstFormManager
	{
		public static void ActivateAndSetState(Form target)
		{
			target.Activate();
			// Activation alone leaves a minimized form minimized, so the form is restored to
			// Normal.
			if (target.WindowState==FormWindowState.Minimized)
			{
				target.WindowState=FormWindowState.Normal;
			}
		}

		public static Form GetOwnedForm(Form owner, string formName)
		{
			Form targetForm=null;
			foreach(Form ownedForm in owner.OwnedForms)
			{
				if (ownedForm.Name==formName)
				{
					targetForm=ownedForm;
					break;
				}
			}
			return targetForm;
		}

		public static void CloseAllMdiChildren(Form mdiParent)
		{
			int mdiChildCount=mdiParent.MdiChildren.Length;
			if (mdiChildCount>0)
			{
				for(int i=0;i<mdiChildCount;i++)
				{
					// MdiChildren is read anew on each pass, so index 0 names the next open child
					// once the previous one has closed.
					mdiParent.MdiChildren[0].Close();
				}
			}
		}

		public static int GetMdiChildrenCount(Form mdiParent, string mdiChildName)
		{
			int getCount=0;
			int mdiChildCount=mdiParent.MdiChildren.Length;
			if (mdiChildCount>0)
			{
				for(int i=0;i<mdiChildCount;i++)
				{
					if (mdiParent.MdiChildren[i].Name==mdiChildName)
					{
						getCount++;
					}
				}
			}
			return getCount;
		}

		public static Form GetMdiChild(Form mdiParent, string mdiChildName, object tag)
		{
			int mdiChildCount=mdiParent.MdiChildren.Length;
			if (mdiChildCount>0)
			{
				for(int i=0;i<mdiChildCount;i++)
				{
					// object.Equals lets a null Tag match a null argument and compares boxed
					// values by value, so a tag of 5 finds a child tagged 5.
					if(mdiParent.MdiChildren[i].Name==mdiChildName && object.Equals(mdiParent.MdiChildren[i].Tag,tag))
					{
						return mdiParent.MdiChildren[i];
					}
				}
			}
			return null;
		}
	}
}
