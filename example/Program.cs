// The host's part: loads the mod from its assembly as MelonLoader does, then carries out the commands typed on standard input.
using System.Reflection;
using MelonLoader;

MelonHost.Load(Assembly.Load("Park_dingdong"));
for (string line; (line = Console.ReadLine()) != null;)
    MelonHost.Command(line);
