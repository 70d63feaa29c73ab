// The namespace that three files import with "using Tools;"; none of them uses a type from it.
namespace Tools { }
