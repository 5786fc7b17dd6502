/* Stand-in for ExTime, the results program: a process named ExTime that
   Process.GetProcessesByName("ExTime") finds. It waits until it is ended. */
#include <unistd.h>

int main(void)
{
    for (;;)
        pause();
}
