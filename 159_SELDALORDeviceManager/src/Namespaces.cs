// Namespaces that files of this part import and that hold nothing this part uses.
namespace ZalveLia.Acf.Aam { }
