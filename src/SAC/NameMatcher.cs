namespace SAC
{
public class NameMatcher
{
public string Query;
public void EnsureQuery()
{
  if (string.IsNullOrEmpty(Query)) Query = "";

}
public bool MatchScript(ScriptFile script)
{
  // Query is already lower-cased by the caller, so the match ignores case.
  return script.name.ToLower() == Query;
}
public bool MatchLib(Lib lib)
{
  return lib.name.ToLower() == Query;
}
public NameMatcher() => EnsureQuery();
static NameMatcher()
{
}
}
}
