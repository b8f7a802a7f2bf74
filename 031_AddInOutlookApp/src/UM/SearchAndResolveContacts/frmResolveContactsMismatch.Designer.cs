using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;

using AddInOutlookApp.UM.Extensions;
using AddInOutlookApp.UM.UMAddInContactData;

namespace AddInOutlookApp.UM.SearchAndResolveContacts
{
	internal class frmResolveContactsMismatch : Form
	{
		private static class TreeNodeFactory
		{
			public static TreeNode Create_Root()
			{
				return new TreeNode(ResX.Frm_ResolveContactsMismatch_Trv_RootNode_Caption,
										(int)ImageIndex.Contact_root, (int)ImageIndex.Contact_root);
			}

			public static TreeNode Create_WithRecipientName(string a_text, UMAddInContact a_contact)
			{
				return new TreeNodeWithRef2Contact(a_text,
										(int)ImageIndex.Contact_remove_from_recipients, (int)ImageIndex.Contact_remove_from_recipients,
										a_contact);
			}

			public static TreeNode Create_WithRecipientData(string a_text, string a_origValue, UMAddInContactTypes a_contactType)
			{
				return new TreeNode(a_text)
				{
					Tag = new TreeNodeTag(a_contactType, a_origValue),
				};
			}
		}

		private class TreeNodeWithRef2Contact : TreeNode
		{
			public TreeNodeWithRef2Contact(string a_text, int a_imageIndex, int a_selectedImageIndex, UMAddInContact a_ref2UMAddInContact)
				: base(a_text, a_imageIndex, a_selectedImageIndex)
			{
				Ref2UMAddInContact = a_ref2UMAddInContact;
			}

			public UMAddInContact Ref2UMAddInContact { get; private set; }
		}

		public class TreeNodeTag
		{
			public UMAddInContactTypes ContactType { get; private set; }

			public string OrigValue { get; private set; }
			
			public TreeNodeTag (UMAddInContactTypes a_contactType, string a_origValue)
			{
				ContactType = a_contactType;
				OrigValue = a_origValue;
			}
		}

		
		private IContainer components = null;

		private TreeView _trvContacts;
		private Button _btnOK;
		private Label _lblInfo;

		private readonly UMType m_umType;
		
		private ImageList m_imageList;

		private readonly frmResolveManageTreeView m_manageTreeView;

		private const int RootNodeIndex = 0;
		
		
		public event Action<string> Out_Log_Error;
		public List<UMAddInContact> UMAddInContacts { get; private set; }

		public frmResolveContactsMismatch(List<UMAddInContact> a_contacts, UMType a_umType)
		{
			InitializeComponent();

			UMAddInContacts = a_contacts;
			m_umType = a_umType;
			
			_trvContacts.ShowLines = false;
			_trvContacts.ShowPlusMinus = false;
			_trvContacts.ShowRootLines = false;

			m_manageTreeView = new frmResolveManageTreeView(@checked => @checked ? (int)ImageIndex.Contact_add_2_recipients : (int)ImageIndex.Contact_remove_from_recipients);

			m_manageTreeView.Out_Log_Error += x => Out_Log_Error?.Invoke(x);
			
			_trvContacts.DrawMode = TreeViewDrawMode.OwnerDrawAll;
			_trvContacts.DrawNode += (x, y) => m_manageTreeView.OnDrawNode(x, y, _trvContacts);
			
			InitImageListAndAssign2Trv();
			InitTreeView();
			SetControlsCaption();
			ShowContacts();
		}

		private void InitImageListAndAssign2Trv()
		{
			m_imageList = new ImageList();
			
			m_imageList.Images.Add((Image)ResX.img_contact_root);
			m_imageList.Images.Add((Image)ResX.img_contact_add_2_recipients);
			m_imageList.Images.Add((Image)ResX.img_contact_remove_from_recipients);
		}

		private void InitTreeView()
		{
			_trvContacts.ImageList = m_imageList;
			_trvContacts.CheckBoxes = true;
		}

		private void SetControlsCaption()
		{
			_lblInfo.Text = m_umType == UMType.Sms ? ResX.Frm_ResolveContactsMismatch_lblInfo_SMS : ResX.Frm_ResolveContactsMismatch_lblInfo_FAX;
			Text = m_umType == UMType.Sms ? ResX.Frm_ResolveContactsMismatch_Titel_SMS : ResX.Frm_ResolveContactsMismatch_Titel_FAX;
			_btnOK.Text = ResX.Frm_ResolveContactsMismatch_bntOK;
		}
		
		private void ShowContacts()
		{
			_trvContacts.Nodes.Add(TreeNodeFactory.Create_Root());
			
			CreateNodes4ContactsWithoutAnyAddresses(cnt => _trvContacts.Nodes[RootNodeIndex].Nodes.Add(cnt));
			CreateNodes4ContactsWithOptionalAddresses(cnt => _trvContacts.Nodes[RootNodeIndex].Nodes.Add(cnt));

			_trvContacts.Nodes[RootNodeIndex].Expand();
			_trvContacts.Nodes[RootNodeIndex].Nodes.Cast<TreeNode>().ToList()
							.ForEach(x => x.Expand());
		}

		private void CreateNodes4ContactsWithoutAnyAddresses(Action<TreeNode> out_contact)
		{
			Func<UMAddInContact, bool> predicate;

			if (m_umType == UMType.Sms)
			{
				predicate = cnt => !cnt.HasOnlyOptionalPhoneNumber();
			}
			else
			{
				predicate = cnt => !cnt.HasOnlyOptionalFaxNumber() && !cnt.HasAnyEMail();
			}
			
			UMAddInContacts
				.Where(cnt => predicate(cnt))
				.ToList()
				.ForEach(cnt => out_contact(	TreeNodeFactory.Create_WithRecipientName(	cnt.GetText4TreeNodeWithoutAnyAddresses(), cnt)));
		}
		
		private void CreateNodes4ContactsWithOptionalAddresses(Action<TreeNode> out_contactNode)
		{
			Func<UMAddInContact, bool> predicate;

			if (m_umType == UMType.Sms)
			{
				predicate = cnt => cnt.HasOnlyOptionalPhoneNumber();
			}
			else
			{
				predicate = cnt => cnt.HasOnlyOptionalFaxNumber() || cnt.HasAnyEMail();
			}
			
			UMAddInContacts
				.Where(cnt => predicate(cnt))
				.ToList()
				.ForEach(cnt =>
				{
					TreeNode cntNode = TreeNodeFactory.Create_WithRecipientName(cnt.GetText4TreeNode2SelectAdr(), cnt);
					
					GetAddresses(cnt, x => cntNode.Nodes.Add(x));
					
					out_contactNode(cntNode);
				});
		}

		private void GetAddresses(UMAddInContact a_contact,  Action<TreeNode> out_address)
		{
			if (m_umType == UMType.Sms)
			{
				a_contact.GetAvailablePhoneNumbers((contactType, value) =>
				{
					switch (contactType)
					{
						case UMAddInContactTypes.XPDB_Rufnummer_Dienst:
							out_address(TreeNodeFactory.Create_WithRecipientData(	string.Format(ResX.Frm_ResolveContactsMismatch_XPDB_Rufnummer_Dienst, value), value, contactType));
							break;
						case UMAddInContactTypes.XPDB_Rufnummer_Mobil:
							out_address(TreeNodeFactory.Create_WithRecipientData(string.Format(ResX.Frm_ResolveContactsMismatch_XPDB_Rufnummer_Mobil, value), value, contactType));
							break;
						case UMAddInContactTypes.XPDB_Rufnummer_Privat:
							out_address(TreeNodeFactory.Create_WithRecipientData(string.Format(ResX.Frm_ResolveContactsMismatch_XPDB_Rufnummer_Privat, value), value, contactType));
							break;
						case UMAddInContactTypes.XPDB_Rufnummer_Weitere_1:
							out_address(TreeNodeFactory.Create_WithRecipientData(string.Format(ResX.Frm_ResolveContactsMismatch_XPDB_Rufnummer_Weitere_1, value), value, contactType));
							break;
						case UMAddInContactTypes.XPDB_Rufnummer_Weitere_2:
							out_address(TreeNodeFactory.Create_WithRecipientData(string.Format(ResX.Frm_ResolveContactsMismatch_XPDB_Rufnummer_Weitere_2, value), value, contactType));
							break;
					}
				});
			}
			else
			{
				a_contact.GetAvailableFaxNumbers((contactType, value) =>
				{
					switch (contactType)
					{
						case UMAddInContactTypes.XPDB_Fax:
							out_address(TreeNodeFactory.Create_WithRecipientData(string.Format(ResX.Frm_ResolveContactsMismatch_XPDB_Fax, value), value, contactType));
							break;
						case UMAddInContactTypes.XPDB_Fax_Privat:
							out_address(TreeNodeFactory.Create_WithRecipientData(string.Format(ResX.Frm_ResolveContactsMismatch_XPDB_Fax_Privat, value), value, contactType));
							break;
						case UMAddInContactTypes.XPDB_Fax_Weitere:
							out_address(TreeNodeFactory.Create_WithRecipientData(string.Format(ResX.Frm_ResolveContactsMismatch_XPDB_Fax_Weitere, value), value, contactType));
							break;
					}
				});
				
				a_contact.GetAvailableEMails((contactType, value) =>
				{
					switch (contactType)
					{
						case UMAddInContactTypes.XPDB_EMail:
							out_address(TreeNodeFactory.Create_WithRecipientData(string.Format(ResX.Frm_ResolveContactsMismatch_XPDB_EMail, value), value, contactType));
							break;
						case UMAddInContactTypes.XPDB_EMail_Privat:
							out_address(TreeNodeFactory.Create_WithRecipientData(string.Format(ResX.Frm_ResolveContactsMismatch_XPDB_EMail_Privat, value), value, contactType));
							break;
						case UMAddInContactTypes.XPDB_EMail_Weitere:
							out_address(TreeNodeFactory.Create_WithRecipientData(string.Format(ResX.Frm_ResolveContactsMismatch_XPDB_EMail_Weitere, value), value, contactType));
							break;
					}
				});
			}
		}

		private void _btnOK_Click(object sender, EventArgs e)
		{
			RemoveUnselectedContacts();
			AssignSelectedRecipientData();
			
			DialogResult = DialogResult.OK;
			Close();
		}

		private void RemoveUnselectedContacts()
		{
			IEnumerable<TreeNode> nodes2Remove = _trvContacts.Nodes[RootNodeIndex].Nodes.Cast<TreeNode>().ToList()
							.Where(node => node.Nodes.Cast<TreeNode>().ToList()
									.All(cntData => !cntData.Checked));
			
			if (nodes2Remove.Count() == 0)
			{
				return;
			}
			nodes2Remove
				.ToList()
				.ForEach(node2Remove => UMAddInContacts.Remove(	((TreeNodeWithRef2Contact)node2Remove).Ref2UMAddInContact));
		}
		
		private void AssignSelectedRecipientData()
		{
			_trvContacts.Nodes[RootNodeIndex].Nodes.Cast<TreeNode>().ToList()
							.Where(node => node.Nodes.Cast<TreeNode>().ToList()
											.Any(cntData => cntData.Checked)).ToList()
							.ForEach(node => node.Nodes.Cast<TreeNode>().ToList()
										.Where(n => n.Checked).ToList()
										.ForEach(dataNode =>
							{
								if (m_umType == UMType.Sms)
								{
									((TreeNodeWithRef2Contact)node).Ref2UMAddInContact.OtherFields.XPSEL_SMSNrs.Add(((TreeNodeTag)dataNode.Tag).OrigValue);
								}
								else if (m_umType == UMType.Fax)
								{
									switch (((TreeNodeTag)dataNode.Tag).ContactType)
									{
										case UMAddInContactTypes.XPDB_EMail:
										case UMAddInContactTypes.XPDB_EMail_Privat:
										case UMAddInContactTypes.XPDB_EMail_Weitere:
											((TreeNodeWithRef2Contact)node).Ref2UMAddInContact.OtherFields.XPSEL_EMails.Add(((TreeNodeTag)dataNode.Tag).OrigValue);
											break;
										case UMAddInContactTypes.XPDB_Fax:
										case UMAddInContactTypes.XPDB_Fax_Privat:
										case UMAddInContactTypes.XPDB_Fax_Weitere:
											((TreeNodeWithRef2Contact)node).Ref2UMAddInContact.OtherFields.XPSEL_FAXNrs.Add(((TreeNodeTag)dataNode.Tag).OrigValue);
											break;
									}
								}
							}));
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			_trvContacts = new TreeView();
			_btnOK = new Button();
			_lblInfo = new Label();
			SuspendLayout();
			
			_trvContacts.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			_trvContacts.Location = new Point(12, 59);
			_trvContacts.Name = "_trvContacts";
			_trvContacts.Size = new Size(425, 284);
			_trvContacts.TabIndex = 0;
			
			_btnOK.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			_btnOK.Location = new Point(362, 349);
			_btnOK.Name = "_btnOK";
			_btnOK.Size = new Size(75, 23);
			_btnOK.TabIndex = 1;
			_btnOK.Text = "OK";
			_btnOK.UseVisualStyleBackColor = true;
			_btnOK.Click += new EventHandler(_btnOK_Click);
			
			_lblInfo.AutoSize = true;
			_lblInfo.Location = new Point(12, 9);
			_lblInfo.Name = "_lblInfo";
			_lblInfo.Size = new Size(35, 13);
			_lblInfo.TabIndex = 2;
			_lblInfo.Text = "label1";
			
			AutoScaleDimensions = new SizeF(6F, 13F);
			AutoScaleMode = AutoScaleMode.Font;
			ClientSize = new Size(452, 382);
			ControlBox = false;
			Controls.Add(_lblInfo);
			Controls.Add(_btnOK);
			Controls.Add(_trvContacts);
			MaximizeBox = false;
			MinimizeBox = false;
			Name = "frmResolveContactsMismatch";
			ShowIcon = false;
			Text = "asdf";
			ResumeLayout(false);
			PerformLayout();
		}

		private enum ImageIndex
		{
			Contact_root = 0,
			Contact_add_2_recipients = 1,
			Contact_remove_from_recipients = 2
		}
	}
}
