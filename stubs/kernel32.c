/* Stand-in for Windows' WinExec (kernel32.dll) under Mono: the program is the command line's text
   in its leading quotes, or before the first space; the command line runs with /bin/sh in the
   background. */
#include <libgen.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <unistd.h>

int WinExec(const char *command_line, unsigned int show)
{
	char program[4096], command[8192];
	const char *start = command_line + (*command_line == '"');
	snprintf(program, sizeof program, "%.*s", (int)strcspn(start, start > command_line ? "\"" : " "), start);
	if (access(program, F_OK) != 0)
		return access(dirname(program), F_OK) == 0 ? 2 : 3;
	snprintf(command, sizeof command, "/bin/sh %s &", command_line);
	system(command);
	return 33;
}
