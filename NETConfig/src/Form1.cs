/*
 * Lists the .NET Framework versions whose setup keys exist under the local machine's NDP registry
 * branch, and extends the code access security policy of the v1.1 and v2.0 runtimes. The search
 * button checks each version key for an Install value and adds a matching list entry. For v1.1 and
 * v2.0 it then loads that runtime's security.config from under SystemRoot. If no permission set
 * named Extended Permissions exists, it appends one granting unrestricted FileIOPermission and
 * SecurityPermission, plus a union code group that grants it to the zone named Trusted, and saves
 * the file. The v3.0 and v3.5 keys are only listed, the clear button empties the list, and button1
 * shows the system directory and SystemRoot.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using Microsoft.Win32;
using System.IO;
using System.Xml;

namespace NETConfig
{
public class Form1 : System.Windows.Forms.Form
{
	private System.Windows.Forms.Button btnSearch;
	private System.Windows.Forms.ListBox listBox1;
	private System.Windows.Forms.Button btnClear;
	private System.Windows.Forms.RichTextBox richTextBox1;
	private System.Windows.Forms.Button button1;

	/// <summary>
	/// Required designer variable.
	/// </summary>
	private System.ComponentModel.Container components = null;

	public Form1()
	{
		//
		// Required for Windows Form Designer support
		//
		InitializeComponent();
	}

	/// <summary>
	/// Clean up any resources being used.
	/// </summary>
	protected override void Dispose( bool disposing )
	{
		// The explicit-dispose path frees components only when it was created; this form leaves it
		// null, so in practice only the base cleanup runs.
		if( disposing )
		{
			if (components != null) 
			{
				components.Dispose();
			}
		}
		base.Dispose( disposing );
	}

	#region Windows Form Designer generated code
	/// <summary>
	/// Required method for Designer support - do not modify
	/// the contents of this method with the code editor.
	/// </summary>
	private void InitializeComponent()
	{
		this.btnSearch = new System.Windows.Forms.Button();
		this.listBox1 = new System.Windows.Forms.ListBox();
		this.btnClear = new System.Windows.Forms.Button();
		this.richTextBox1 = new System.Windows.Forms.RichTextBox();
		this.button1 = new System.Windows.Forms.Button();
		this.SuspendLayout();
		// 
		// btnSearch
		// 
		this.btnSearch.Location = new System.Drawing.Point(8, 200);
		this.btnSearch.Name = "btnSearch";
		this.btnSearch.Size = new System.Drawing.Size(264, 40);
		this.btnSearch.TabIndex = 0;
		this.btnSearch.Text = "Search and config .NET Framework(s)";
		this.btnSearch.Click += new System.EventHandler(this.btnSearch_Click);
		// 
		// listBox1
		// 
		this.listBox1.ItemHeight = 12;
		this.listBox1.Location = new System.Drawing.Point(8, 8);
		this.listBox1.Name = "listBox1";
		this.listBox1.Size = new System.Drawing.Size(264, 148);
		this.listBox1.TabIndex = 4;
		// 
		// btnClear
		// 
		this.btnClear.Location = new System.Drawing.Point(8, 160);
		this.btnClear.Name = "btnClear";
		this.btnClear.Size = new System.Drawing.Size(264, 40);
		this.btnClear.TabIndex = 5;
		this.btnClear.Text = "Clear";
		this.btnClear.Click += new System.EventHandler(this.btnClear_Click);
		// 
		// richTextBox1
		// 
		this.richTextBox1.Location = new System.Drawing.Point(288, 8);
		this.richTextBox1.Name = "richTextBox1";
		this.richTextBox1.Size = new System.Drawing.Size(216, 224);
		this.richTextBox1.TabIndex = 6;
		this.richTextBox1.Text = "";
		// 
		// button1
		// 
		this.button1.Location = new System.Drawing.Point(296, 248);
		this.button1.Name = "button1";
		this.button1.TabIndex = 7;
		this.button1.Text = "button1";
		this.button1.Click += new System.EventHandler(this.button1_Click);
		// 
		// Form1
		// 
		this.AutoScaleBaseSize = new System.Drawing.Size(6, 14);
		this.ClientSize = new System.Drawing.Size(282, 290);
		this.Controls.Add(this.button1);
		this.Controls.Add(this.richTextBox1);
		this.Controls.Add(this.btnClear);
		this.Controls.Add(this.listBox1);
		this.Controls.Add(this.btnSearch);
		this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
		this.MaximizeBox = false;
		this.Name = "Form1";
		this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
		this.Text = "TCAD for Web configure";
		this.ResumeLayout(false);

	}
	#endregion

	/// <summary>
	/// The main entry point for the application.
	/// </summary>
	[STAThread]
	static void Main() 
	{
		
		// Runs the message loop until the form closes; WinForms needs the STAThread apartment set
		// on Main.
		Application.Run(new Form1());
	}

	private void btnSearch_Click(object sender, System.EventArgs e)
	{
		string config_file,config_file2;

		string reg1,reg2,reg3,reg3_5;
		string systemRoot;
		// GetEnvironmentVariable returns null when SystemRoot is unset, and ToString then throws
		// before any version is checked.
		systemRoot = Environment.GetEnvironmentVariable("SystemRoot").ToString();
		
		// Each path is opened under HKLM with writable set to true, which needs write access to
		// that hive. A missing key gives null, and that version is skipped.
		reg1 = "Software\\Microsoft\\NET Framework Setup\\NDP\\v1.1.4322";
		reg2 = "Software\\Microsoft\\NET Framework Setup\\NDP\\v2.0.50727";
		reg3 = "Software\\Microsoft\\NET Framework Setup\\NDP\\v3.0";
		reg3_5 = "Software\\Microsoft\\NET Framework Setup\\NDP\\v3.5";

		RegistryKey regkey = Registry.LocalMachine.OpenSubKey(reg1,true);
		if(regkey != null)
		{
			// Only the presence of the Install value counts, not what it holds.
			if(regkey.GetValue("Install") != null)
			{
				this.listBox1.Items.Add(".NET v1.1.4322");
				XmlDocument myXmlDoc=new XmlDocument();   
				// With no resolver, Load fetches no external DTDs or entities referenced by the
				// file.
				myXmlDoc.XmlResolver = null;

				config_file = systemRoot + "\\Microsoft.NET\\Framework\\v1.1.4322\\config\\security.config";
				// A missing or malformed file throws here and ends the handler, so later versions
				// are not checked and Finished is not shown.
				myXmlDoc.Load(config_file);

				bool hasExtendedPermissions = false;

				XmlNodeList permissionSetNodes=myXmlDoc.SelectNodes("/configuration/mscorlib/security/policy/PolicyLevel/NamedPermissionSets/PermissionSet");
				// Every existing set is scanned, and each is assumed to carry a Name attribute,
				// because Value is read on the GetNamedItem result.
				for(int i=0;i<permissionSetNodes.Count;i++)
				{
					string str_name = permissionSetNodes.Item(i).Attributes.GetNamedItem("Name").Value;

					if(str_name == "Extended Permissions")
					{
						hasExtendedPermissions = true;
					}
				}
				// Only the set's name is tested, and the code group is added together with it.
				// This lets a second run leave an already configured file alone.
				if(!hasExtendedPermissions)
				{
					// .NET 1.1
					XmlNode namedPermissionSets = myXmlDoc.SelectSingleNode("/configuration/mscorlib/security/policy/PolicyLevel/NamedPermissionSets");

					//先创建结点   
					XmlElement permissionSet=myXmlDoc.CreateElement("PermissionSet");    
					//再创建结点的属性并添加属性值   
					permissionSet.SetAttribute("class","NamedPermissionSet");    
					permissionSet.SetAttribute("version","1");    
					permissionSet.SetAttribute("Name","Extended Permissions");
					
					//构造二级结点fileIOPermission
					XmlElement fileIOPermission=myXmlDoc.CreateElement("IPermission");
					fileIOPermission.SetAttribute("class","FileIOPermission");
					fileIOPermission.SetAttribute("version","1");
					fileIOPermission.SetAttribute("Unrestricted","true");
					permissionSet.AppendChild(fileIOPermission); 

					//构造二级结点securityPermission
					XmlElement securityPermission=myXmlDoc.CreateElement("IPermission");
					securityPermission.SetAttribute("class","SecurityPermission");
					securityPermission.SetAttribute("version","1");
					securityPermission.SetAttribute("Unrestricted","true");
					permissionSet.AppendChild(securityPermission); 

					// SelectSingleNode returns null when the policy path is absent, so the append
					// would throw on a file without that structure.
					namedPermissionSets.AppendChild(permissionSet);

					XmlNode rootCodeGroup = myXmlDoc.SelectSingleNode("/configuration/mscorlib/security/policy/PolicyLevel/CodeGroup");

					//先创建结点   
					XmlElement codeGroup=myXmlDoc.CreateElement("CodeGroup");    
					//再创建结点的属性并添加属性值   
					codeGroup.SetAttribute("class","UnionCodeGroup");    
					codeGroup.SetAttribute("version","1");    
					// This links the group to the set by name, so the string must stay identical
					// to the Name set above.
					codeGroup.SetAttribute("PermissionSetName","Extended Permissions");    
					codeGroup.SetAttribute("Name","Extended_Zone");
					codeGroup.SetAttribute("Description","");

					//构造二级结点zoneCondition
					XmlElement zoneCondition=myXmlDoc.CreateElement("IMembershipCondition");
					zoneCondition.SetAttribute("class","ZoneMembershipCondition");
					zoneCondition.SetAttribute("version","1");
					// The membership condition makes the group match only assemblies whose zone
					// evidence is Trusted.
					zoneCondition.SetAttribute("Zone","Trusted");

					codeGroup.AppendChild(zoneCondition);

					// The group becomes the last child of the policy level's root CodeGroup. Being
					// a UnionCodeGroup, its grant is combined with those of the other matching
					// groups.
					rootCodeGroup.AppendChild(codeGroup);

					//构造xml编码格式   
					XmlTextWriter xmlwriter=new XmlTextWriter(config_file, null);   
					// The writer was built with a null encoding, which XmlTextWriter writes as
					// UTF-8. Formatting.None adds no indentation or line breaks of its own.
					xmlwriter.Formatting = Formatting.None;   
					//进行保存   
					myXmlDoc.Save(xmlwriter);
					// Closing flushes the output and releases config_file before the message box
					// appears.
					xmlwriter.Close();

					MessageBox.Show(".NET 1.1 Configure Success!");
				}

			}
			regkey.Close();
		}


		RegistryKey regkey1 = Registry.LocalMachine.OpenSubKey(reg2,true);
		if(regkey1 != null)
		{
			if(regkey1.GetValue("Install") != null)
			{
				this.listBox1.Items.Add(".NET v2.0.50727");
				XmlDocument myXmlDoc=new XmlDocument();   
				myXmlDoc.XmlResolver = null;
				
				config_file2 = systemRoot + "\\Microsoft.NET\\Framework\\v2.0.50727\\config\\security.config";
				myXmlDoc.Load(config_file2);
				
				bool hasExtendedPermissions = false;
				
				XmlNodeList permissionSetNodes=myXmlDoc.SelectNodes("/configuration/mscorlib/security/policy/PolicyLevel/NamedPermissionSets/PermissionSet");
				for(int i=0;i<permissionSetNodes.Count;i++)
				{
					string str_name = permissionSetNodes.Item(i).Attributes.GetNamedItem("Name").Value;
					
					if(str_name == "Extended Permissions")
					{
						hasExtendedPermissions = true;
					}
				}
				if(!hasExtendedPermissions)
				{
					// .NET 2.0
					XmlNode namedPermissionSets = myXmlDoc.SelectSingleNode("/configuration/mscorlib/security/policy/PolicyLevel/NamedPermissionSets");

					//先创建结点   
					XmlElement permissionSet=myXmlDoc.CreateElement("PermissionSet");    
					//再创建结点的属性并添加属性值   
					permissionSet.SetAttribute("class","NamedPermissionSet");    
					permissionSet.SetAttribute("version","1");    
					permissionSet.SetAttribute("Name","Extended Permissions");
					
					//构造二级结点fileIOPermission
					XmlElement fileIOPermission=myXmlDoc.CreateElement("IPermission");
					fileIOPermission.SetAttribute("class","FileIOPermission");
					fileIOPermission.SetAttribute("version","1");
					fileIOPermission.SetAttribute("Unrestricted","true");
					permissionSet.AppendChild(fileIOPermission); 

					//构造二级结点securityPermission
					XmlElement securityPermission=myXmlDoc.CreateElement("IPermission");
					securityPermission.SetAttribute("class","SecurityPermission");
					securityPermission.SetAttribute("version","1");
					securityPermission.SetAttribute("Unrestricted","true");
					permissionSet.AppendChild(securityPermission); 

					namedPermissionSets.AppendChild(permissionSet);

					XmlNode rootCodeGroup = myXmlDoc.SelectSingleNode("/configuration/mscorlib/security/policy/PolicyLevel/CodeGroup");

					//先创建结点   
					XmlElement codeGroup=myXmlDoc.CreateElement("CodeGroup");    
					//再创建结点的属性并添加属性值   
					codeGroup.SetAttribute("class","UnionCodeGroup");    
					codeGroup.SetAttribute("version","1");    
					codeGroup.SetAttribute("PermissionSetName","Extended Permissions");    
					codeGroup.SetAttribute("Name","Extended_Zone");
					codeGroup.SetAttribute("Description","");

					//构造二级结点zoneCondition
					XmlElement zoneCondition=myXmlDoc.CreateElement("IMembershipCondition");
					zoneCondition.SetAttribute("class","ZoneMembershipCondition");
					zoneCondition.SetAttribute("version","1");
					zoneCondition.SetAttribute("Zone","Trusted");

					codeGroup.AppendChild(zoneCondition);

					rootCodeGroup.AppendChild(codeGroup);

					 // v2.0 writes with XmlDocument.Save on the path, then post-processes the
					 // saved text below.
					 myXmlDoc.Save(config_file2);

					// The saved file is read back line by line with leading whitespace stripped.
					// For example, "    <CodeGroup" becomes "<CodeGroup", and each line is
					// appended to the rich text box with "\n".
					richTextBox1.Clear();
					// OpenOrCreate only reopens the file that Save just wrote.
					FileStream fileStream=new FileStream(config_file2, FileMode.OpenOrCreate,FileAccess.ReadWrite);
					StreamReader reader=new StreamReader(fileStream);
					reader.BaseStream.Seek(0,System.IO.SeekOrigin.Begin);
					
					string line;
					line=reader.ReadLine();
					while(line!=null)
					{
						//输出结果
						line = line.TrimStart();
						richTextBox1.Text = richTextBox1.Text + line + "\n";
						line=reader.ReadLine();
					}
					//关闭两个文件流
					reader.Close();
					// Both streams are closed before the file is reopened for writing, so the
					// second open is not blocked by a share conflict.
					fileStream.Close();


					// FileMode.Create truncates the file, which is then replaced by the rich text
					// box contents: the trimmed lines joined by "\n", with a trailing "\n".
					FileStream fileStream_2=new FileStream(config_file2, FileMode.Create,FileAccess.Write);
					StreamWriter myStreamWriter = new StreamWriter(fileStream_2);
					myStreamWriter.Flush();
					myStreamWriter.BaseStream.Seek(0, SeekOrigin.Begin);
					myStreamWriter.Write(richTextBox1.Text);
					myStreamWriter.Flush();
					myStreamWriter.Close();
					fileStream_2.Close();


					MessageBox.Show(".NET 2.0 Configure Success!");
				}
			}
			regkey1.Close();
		}

		// v3.0 and v3.5 are only reported; no security.config is edited for them.
		RegistryKey regkey2 = Registry.LocalMachine.OpenSubKey(reg3,true);
		if(regkey2 != null)
		{
			if(regkey2.GetValue("Install") != null)
			{
				this.listBox1.Items.Add(".NET v3.0");
			}
			regkey2.Close();
		}

		RegistryKey regkey3 = Registry.LocalMachine.OpenSubKey(reg3_5,true);
		if(regkey3 != null)
		{
			if(regkey3.GetValue("Install") != null)
			{
				this.listBox1.Items.Add(".NET v3.5");
			}
			regkey3.Close();
		}

		// Shown after all four checks, whether or not anything was found or changed.
		MessageBox.Show("Finished.");
	}


	private void btnClear_Click(object sender, System.EventArgs e)
	{
		// Only the version list is cleared; the rich text box keeps the last v2.0 file dump.
		this.listBox1.Items.Clear();
	}

	private void button1_Click(object sender, System.EventArgs e)
	{
		// Shows the two paths separately, so SystemDirectory can be compared with the SystemRoot
		// used to build the config paths.
		MessageBox.Show(Environment.SystemDirectory);
		MessageBox.Show(Environment.GetEnvironmentVariable("SystemRoot").ToString());
	}
}
}
