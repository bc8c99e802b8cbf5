/*
 * Holds named int, string and float values read from semicolon-separated text lines, taken from a
 * file path or an embedded resource, and can write them back in the same form. Each accepted line
 * goes through AnalyseLine into one typed entry in a list. Getters return the first entry with the
 * name, and setters update every entry with it or append a new one. Getters and setters cast to
 * the requested type, so a name must be used with the type it was stored with.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace SmartGame
{
	public class Parameter
	{
		public string Name;
	}

	public class IntParameter : Parameter
	{
		public int Value;
		public IntParameter() { }

		public IntParameter(string name, int value)
		{
			Name = name;
			Value = value;
		}
	}

	public class StringParameter : Parameter
	{
		public string Value;

		public StringParameter() { }

		public StringParameter(string name, string value)
		{
			Name = name;
			Value = value;
		}
	}

	public class FloatParameter : Parameter
	{
		public float Value;

		public FloatParameter() { }

		public FloatParameter(string name, float value)
		{
			Name = name;
			Value = value;
		}
	}

	public class ParamFile
	{
		private List<Parameter> mParameters;

		private TextReader mReader = null;
		private TextWriter mWriter = null;

		public ParamFile(string FileName, bool IncorporatedRessource)
		{
			mParameters = new List<Parameter>();

			if(IncorporatedRessource)
			{
			//Recuperation de l'assembly qui a instanci sa classe speciale
				Assembly thisExe;
				// The resource is taken from the assembly that called this constructor.
				thisExe = System.Reflection.Assembly.GetCallingAssembly();
				ReadFile(thisExe.GetManifestResourceStream(FileName));
			}
			else
				ReadFile(FileName);
		}

		public ParamFile(Stream stream)
		{
			mParameters = new List<Parameter>();
			ReadFile(stream);
		}

		public void ReadFile(string fileName)
		{
			string buff = null;
			// Any exception, such as a missing file or a malformed line, ends reading silently and
			// keeps the entries parsed so far.
			try
			{
				mReader = new StreamReader(fileName);
				if (mReader != null)
				{
					buff = mReader.ReadLine();
					while (buff != null)
					{
						// Empty lines and lines starting with // or a space are skipped as
						// comments.
						if (!buff.Equals("") && buff.IndexOf("//") != 0 && buff.IndexOf(" ") != 0)
						{
							AnalyseLine(buff);
						}
						buff = mReader.ReadLine();
					}
				}
			}
			catch
			{
			}
			finally
			{
				if (mReader != null)
					mReader.Close();
			}
		}


		public void ReadFile(Stream stream)
		{
			string buff = null;
			try
			{
				mReader = new StreamReader(stream);
				if (mReader != null)
				{
					buff = mReader.ReadLine();
					while (buff != null)
					{
						if (!buff.Equals("") && buff.IndexOf("//") != 0 && buff.IndexOf(" ") != 0)
						{
							AnalyseLine(buff);
						}
						buff = mReader.ReadLine();
					}
				}
			}
			catch 
			{
			}
			finally
			{
				if(mReader != null)
					mReader.Close();
			}
		}


		public void WriteFile(string fileName)
		{
			mWriter = new StreamWriter(fileName);

			if (mWriter != null)
			{
				String line = "";

				foreach (Parameter param in mParameters)
				{
					// Floats are written with en-US formatting, the same culture AnalyseLine
					// parses them with, so a written file reads back.
					if (param is StringParameter)
						line = param.Name + ";str;" + ((StringParameter)param).Value;
					else if (param is IntParameter)
						line = param.Name + ";i;" + ((IntParameter)param).Value;
					else if (param is FloatParameter)
						line = param.Name + ";f;" + ((FloatParameter)param).Value.ToString(new System.Globalization.CultureInfo("en-US", false));

					mWriter.WriteLine(line);
				}

				mWriter.Close();
			}
		}

		private void AnalyseLine(string Line)
		{
			Parameter p;

			// Fields are name;type;value, e.g. NbButtons;i;3 gives an IntParameter NbButtons = 3.
			// An unknown type keeps only the name, and a line missing a field its type needs
			// throws, which ReadFile catches.
			string[] strs = Line.Split(';');
			if (strs[1].Equals("i"))
			{
				p = new IntParameter();
				p.Name = strs[0];
				((IntParameter)p).Value = int.Parse(strs[2]);
			}
			else if (strs[1].Equals("str"))
			{
				p = new StringParameter();
				p.Name = strs[0];
				((StringParameter)p).Value = strs[2];
			}
			else if (strs[1].Equals("f"))
			{
				p = new FloatParameter();
				p.Name = strs[0];
				((FloatParameter)p).Value = float.Parse(strs[2], new System.Globalization.CultureInfo("en-US", false));
			}
			else
			{
				p = new Parameter();
				p.Name = strs[0];
			}

			mParameters.Add(p);
		}

		public int GetInt(string ParameterName)
		{
			foreach (Parameter param in mParameters)
			{
				if (param.Name.Equals(ParameterName))
				{
					// A missing name gives 0 rather than an error, so an absent count such as
					// NbButtons means zero.
					return ((IntParameter)param).Value;
				}
			}
			return 0;
		}

		public float GetFloat(string ParameterName)
		{
			foreach (Parameter param in mParameters)
			{
				if (param.Name.Equals(ParameterName))
				{
					return ((FloatParameter)param).Value;
				}

			}
			return 0.0f;
		}

		public string GetString(string ParameterName)
		{
			foreach (Parameter param in mParameters)
			{
				if (param.Name.Equals(ParameterName))
				{
					return ((StringParameter)param).Value;
				}
			}
			// A missing name returns the empty string.
			return "";
		}

		public bool Contains(string ParamName)
		{
			foreach (Parameter param in mParameters)
			{
				if (param.Name.Equals(ParamName))
				{
					return true;
				}
			}
			return false;
		}


		public void SetString(string ParamName, string Value)
		{
			// Every entry with the name is updated, and a new StringParameter is appended only
			// when none exists.
			bool found = false;
			// Find the parameter
			foreach (Parameter param in mParameters)
			{
				if (param.Name.Equals(ParamName))
				{
					((StringParameter)param).Value = Value;
					found = true;
				}
			}
			// Create one if it not found
			if (!found)
				mParameters.Add(new StringParameter(ParamName, Value));
		}

		public void SetInt(string ParamName, int Value)
		{
			bool found = false;
			// Find the parameter
			foreach (Parameter param in mParameters)
			{
				if (param.Name.Equals(ParamName))
				{
					((IntParameter)param).Value = Value;
					found = true;
				}
			}
			// Create one if it not found
			if (!found)
				mParameters.Add(new IntParameter(ParamName, Value));
		}

		public void SetFloat(string ParamName, float Value)
		{
			bool found = false;
			// Find the parameter
			foreach (Parameter param in mParameters)
			{
				if (param.Name.Equals(ParamName))
				{
					((FloatParameter)param).Value = Value;
					found = true;
				}
			}
			// Create one if it not found
			if (!found)
				mParameters.Add(new FloatParameter(ParamName, Value));
		}
	}
}
